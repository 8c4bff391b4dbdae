/// <summary>
/// Writes dots, lines, sprites and rectangles, and Bind takes an IBufferAccessor. Most calls take a
/// uint slot index, and the overloads of each shape differ only in what they add: rotation, uniform
/// or per-axis scale, and one, two or four Rgba colors. A line can carry a second color, and a
/// rectangle can carry four. Mesh.Draw passes its writer on to each edge and vertex, which do the
/// actual writing.
/// </summary>
internal interface IMeshWriter
{
    void WriteDot(float x, float y, float size);
    void WriteDot(uint index, float x, float y, float size);
    void WriteLine(uint index, float x1, float y1, float x2, float y2, float width);
    void WriteDot(uint index, float x, float y, float size, Rgba color);
    void WriteLine(uint index, float x1, float y1, float x2, float y2, float width, Rgba color);
    void WriteLine(uint index, float x1, float y1, float x2, float y2, float width, Rgba color, Rgba secondColor);
    void WriteSprite(uint index, float x, float y);
    void WriteSprite(uint index, float x, float y, float rotation, float scale);
    void WriteSprite(uint index, float x, float y, float rotation, float scaleX, float scaleY);
    void WriteSprite(uint index, float x, float y, Rgba color);
    void WriteSprite(uint index, float x, float y, float rotation, float scale, Rgba color);
    void WriteSprite(uint index, float x, float y, float rotation, float scaleX, float scaleY, Rgba color);
    void WriteRect(uint index, float x, float y, float width, float height, Rgba color);
    void WriteRect(uint index, float x, float y, float width, float height, Rgba first, Rgba second, Rgba third, Rgba fourth);
    void Bind(IBufferAccessor buffer);
}
