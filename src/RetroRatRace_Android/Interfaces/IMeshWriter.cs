internal interface IMeshWriter
{
    void WriteDot(float x, float y, float size);
    void WriteDot(uint index, float x, float y, float size);
    void WriteTexCoord(uint index, float x, float y, float z, float u, float v);
    void WriteDot(uint index, float x, float y, float size, Rgba color);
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
