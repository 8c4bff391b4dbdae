internal interface IMeshSource
{
    bool IsReady { get; }

    Rgba Material { get; }

    float[] Positions { get; }

    float[] Normals { get; }

    byte[] Pixels { get; }

    ushort[] Indices { get; }

    uint Id { get; }
}
