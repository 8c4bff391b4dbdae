/// <summary>
/// Read access to buffer data: per-vertex position, texture coordinate and color fetched by index,
/// plus counts and index entries.
/// </summary>
public interface IBufferAccessor
{
    uint VertexCount { get; }

    uint IndexCount { get; }

    float GetX(uint index);

    float GetY(uint index);

    float GetU(uint index);

    float GetV(uint index);

    Rgba GetColor(uint index);

    uint FaceCount { get; }

    uint GetIndex(uint index);
}
