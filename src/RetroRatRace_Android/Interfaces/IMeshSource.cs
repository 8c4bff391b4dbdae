/// <summary>
/// Exposes mesh data as flat arrays of positions, texture coordinates, color bytes and 16-bit
/// indices, or as one shared color.
/// </summary>
internal interface IMeshSource
{
    bool HasSingleColor { get; }

    Rgba SingleColor { get; }

    float[] Positions { get; }

    float[] TexCoords { get; }

    byte[] VertexColors { get; }

    ushort[] Indices { get; }

    uint TriangleCount { get; }
}
