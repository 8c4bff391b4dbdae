public interface IBufferAccessor
{
    uint VertexCount { get; }

    uint IndexCount { get; }

    float GetX(uint index);

    float GetY(uint index);

    float GetZ(uint index);

    float GetW(uint index);

    Rgba GetMaterial(uint index);

    uint FaceCount { get; }

    uint GetIndex(uint index);
}
