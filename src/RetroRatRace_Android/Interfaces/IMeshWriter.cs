internal interface IMeshWriter
{
    void WritePosition(float x, float y, float z);
    void WriteNormal(uint index, float x, float y, float z);
    void WriteTexCoord(uint index, float x, float y, float z, float u, float v);
    void WriteNormal(uint index, float x, float y, float z, Rgba color);
    void WriteTexCoord(uint index, float x, float y, float z, float u, float v, Rgba color);
    void WriteTexCoord(uint index, float x, float y, float z, float u, float v, Rgba color, Rgba secondColor);
    void WriteRange(uint index, float x, float y);
    void WriteRange(uint index, float x, float y, float width, float height);
    void WriteRange(uint index, float x, float y, float width, float height, float angle);
    void WriteRange(uint index, float x, float y, Rgba color);
    void WriteRange(uint index, float x, float y, float width, float height, Rgba color);
    void WriteRange(uint index, float x, float y, float width, float height, float angle, Rgba color);
    void WriteMaterial(uint index, float x, float y, float width, float height, Rgba color);
    void WriteMaterial(uint index, float x, float y, float width, float height, Rgba first, Rgba second, Rgba third, Rgba fourth);
    void Bind(IBufferAccessor buffer);
}
