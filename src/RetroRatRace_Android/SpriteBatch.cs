/*
 * Collects coloured, textured quads and meshes for one sprite sheet or font into flat vertex
 * arrays, noting each triangle's texture. Begin, BeginSprite or BeginText chooses the sheet; the
 * Write methods, Place, AddGlyph and Bind add shapes; End hands a non-empty batch to the target's
 * ApplyEffect and clears it. As an IMeshSource the batch shows every vertex but only one run's
 * indices: DrawRuns walks consecutive triangles sharing a texture, copies their indices into a run
 * buffer and has that texture draw the batch. Frames are looked up through the game loop's slot
 * table, and a missing frame makes a write do nothing.
 */
using System;
using System.Collections.Generic;

// Sprites, lines, dots and rectangles cut from one sprite sheet, drawn into an ISpriteBatch in one go
public class SpriteBatch : IMeshWriter, IMeshSource
{
    /// <summary>
    /// Sprites the arrays hold at first, each four vertices and two triangles.
    /// </summary>
    private uint capacity;
    /// <summary>
    /// When set, Reserve never grows the arrays and a shape past capacity is dropped.
    /// </summary>
    private bool fixedSize;
    private uint sheet;
    private Alignment alignment;
    /// <summary>
    /// Two floats per vertex, x then y.
    /// </summary>
    private float[] positions;
    private float[] texCoords;
    /// <summary>
    /// Four bytes per vertex: red, green, blue, alpha.
    /// </summary>
    private byte[] colours;
    /// <summary>
    /// Three per triangle, numbering vertices from the start of the batch.
    /// </summary>
    private ushort[] indices;
    /// <summary>
    /// Holds the current run's indices; reused and only ever grown.
    /// </summary>
    private ushort[] runIndices = new ushort[0];
    private uint runTriangles;
    private int vertexCount;
    private int triangleCount;
    /// <summary>
    /// One entry per triangle in triangle order; null where the frame's texture was not loaded, and
    /// DrawRuns skips those.
    /// </summary>
    private List<TextureBase> triangleTextures = new List<TextureBase>();
    /// <summary>
    /// Slot group of the current sheet, fetched on first use after Begin.
    /// </summary>
    private SlotGroup group;

    public SpriteBatch(string name, uint capacity, bool fixedSize)
    {
        // Capacity 0 is raised to 1 so the arrays start non-empty; capacity 10 gives 80 position
        // floats, 160 colour bytes and 60 indices.
        this.capacity = Math.Max(capacity, 1u);
        this.fixedSize = fixedSize;
        positions = new float[this.capacity * 8];
        texCoords = new float[this.capacity * 8];
        colours = new byte[this.capacity * 16];
        indices = new ushort[this.capacity * 6];
    }

    // The draw layer (blend) the batch is drawn with
    public Alignment Alignment
    {
        get { return alignment; }
    }

    public void Begin(uint sheet, Alignment alignment)
    {
        this.sheet = sheet;
        this.alignment = alignment;
        vertexCount = 0;
        triangleCount = 0;
        triangleTextures.Clear();
        // Forgetting the group makes the next GetFrame fetch the newly chosen sheet.
        group = null;
    }

    // For a batch that places whole sheets (see Place)
    public void BeginSprite(uint sheet, Alignment alignment)
    {
        Begin(sheet, alignment);
    }

    public void BeginText(uint font, Alignment alignment, Rgba colour)
    {
        Begin(font, alignment);
        // Kept until the next BeginText; AddGlyph tints every glyph with it.
        textColour = colour;
    }

    private Rgba textColour = new Rgba(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);

    // The whole texture of the sheet, placed so the top left of frame 0 is at (x, y)
    public void Place(float x, float y, float scale)
    {
        SlotGroup.Slot first = GetFrame(0u);
        if (first == null || first.Texture == null)
        {
            return;
        }
        TextureBase texture = first.Texture;
        // Offsets by frame 0's place in the texture so its top left lands on (x, y); e.g. frame 0
        // at (16, 8), scale 2 and x = 100 give left = 68.
        float left = x - first.X * scale;
        float top = y - first.Y * scale;
        float width = texture.ActualWidth * scale;
        float height = texture.ActualHeight * scale;
        Rgba white = new Rgba(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
        // The texture coordinates run from 0 to ActualWidth over TextureWidth, e.g. 300 over 512
        // is about 0.586, so only ActualWidth by ActualHeight texels are drawn.
        AddQuad(texture, left, top, left + width, top, left, top + height, left + width, top + height,
            0f, 0f, texture.ActualWidth / (float)texture.TextureWidth, texture.ActualHeight / (float)texture.TextureHeight,
            white, white, white, white);
    }

    public void AddGlyph(uint character, float x, float y, float rotation, float scale)
    {
        AddFrame(character, x, y, rotation, scale, scale, textColour, true);
    }

    public void End(ISpriteBatch target)
    {
        // An empty batch is never handed to the target.
        if (triangleCount > 0)
        {
            target.ApplyEffect(this);
        }
        // The arrays are kept for reuse: only the counts and the texture list reset, and group
        // stays cached until the next Begin.
        vertexCount = 0;
        triangleCount = 0;
        triangleTextures.Clear();
    }

    internal void DrawRuns()
    {
        int start = 0;
        // Triangle textures A, A, null, B, B give a run of two with A, a skipped triangle and a
        // run of two with B; a texture that comes back later starts a new run.
        while (start < triangleCount)
        {
            TextureBase texture = triangleTextures[start];
            int end = start + 1;
            while (end < triangleCount && triangleTextures[end] == texture)
            {
                end++;
            }
            if (texture != null)
            {
                SelectRun(start, end - start);
                // The texture draws this batch, reading the Indices and TriangleCount of the run
                // just selected.
                texture.Draw(this);
            }
            start = end;
        }
    }

    private void SelectRun(int firstTriangle, int count)
    {
        if (runIndices.Length < count * 3)
        {
            runIndices = new ushort[count * 3];
        }
        // The copied indices still point into the full vertex arrays, so every run shares
        // Positions, TexCoords and VertexColors.
        Array.Copy(indices, firstTriangle * 3, runIndices, 0, count * 3);
        runTriangles = (uint)count;
    }

    // IMeshSource: the triangles of the run being drawn.

    public bool HasSingleColor
    {
        get { return false; }
    }

    public Rgba SingleColor
    {
        get { return textColour; }
    }

    public float[] Positions
    {
        get { return positions; }
    }

    public float[] TexCoords
    {
        get { return texCoords; }
    }

    public byte[] VertexColors
    {
        get { return colours; }
    }

    public ushort[] Indices
    {
        get { return runIndices; }
    }

    public uint TriangleCount
    {
        get { return runTriangles; }
    }

    // IMeshWriter

    // A dot of frame 0
    public void WriteDot(float x, float y, float size)
    {
        WriteDot(0u, x, y, size);
    }

    // A dot: the frame centred on (x, y), size by size
    public void WriteDot(uint index, float x, float y, float size)
    {
        WriteDot(index, x, y, size, new Rgba(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue));
    }

    public void WriteDot(uint index, float x, float y, float size, Rgba color)
    {
        // Size 6 at (10, 10) covers 7 to 13 in both directions.
        float half = size / 2f;
        WriteRect(index, x - half, y - half, size, size, color, color, color, color);
    }

    // A line from (x1, y1) to (x2, y2), width thick: the frame stretched along it
    public void WriteLine(uint index, float x1, float y1, float x2, float y2, float width)
    {
        Rgba white = new Rgba(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
        WriteLine(index, x1, y1, x2, y2, width, white, white);
    }

    public void WriteLine(uint index, float x1, float y1, float x2, float y2, float width, Rgba color)
    {
        WriteLine(index, x1, y1, x2, y2, width, color, color);
    }

    public void WriteLine(uint index, float x1, float y1, float x2, float y2, float width, Rgba color, Rgba secondColor)
    {
        SlotGroup.Slot frame = GetFrame(index);
        if (frame == null)
        {
            return;
        }
        float dx = x2 - x1;
        float dy = y2 - y1;
        float length = (float)Math.Sqrt(dx * dx + dy * dy);
        // The corners sit half the width away along the line's normal: from (0, 0) to (10, 0) with
        // width 4, nx = 0 and ny = 2, giving (0, -2), (10, -2), (0, 2), (10, 2).
        float nx = 0f;
        float ny = width / 2f;
        // A zero-length line skips the division, and the offset stays along y by half the width.
        if (length > 0f)
        {
            nx = -dy / length * width / 2f;
            ny = dx / length * width / 2f;
        }
        // color goes to both corners at (x1, y1) and secondColor to both at (x2, y2), so the
        // colour shades along the line as the frame's u runs from U0 to U1.
        AddQuad(frame, x1 - nx, y1 - ny, x2 - nx, y2 - ny, x1 + nx, y1 + ny, x2 + nx, y2 + ny, color, secondColor, color, secondColor);
    }

    // A sprite: the frame with its origin on (x, y)
    public void WriteSprite(uint index, float x, float y)
    {
        WriteSprite(index, x, y, 0f, 1f, 1f, new Rgba(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue));
    }

    public void WriteSprite(uint index, float x, float y, float rotation, float scale)
    {
        WriteSprite(index, x, y, rotation, scale, scale, new Rgba(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue));
    }

    public void WriteSprite(uint index, float x, float y, float rotation, float scaleX, float scaleY)
    {
        WriteSprite(index, x, y, rotation, scaleX, scaleY, new Rgba(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue));
    }

    public void WriteSprite(uint index, float x, float y, Rgba color)
    {
        WriteSprite(index, x, y, 0f, 1f, 1f, color);
    }

    // A sprite turned by rotation degrees and scaled by scale
    public void WriteSprite(uint index, float x, float y, float rotation, float scale, Rgba color)
    {
        WriteSprite(index, x, y, rotation, scale, scale, color);
    }

    // A sprite turned by rotation degrees, scaled by scaleX across and scaleY down
    public void WriteSprite(uint index, float x, float y, float rotation, float scaleX, float scaleY, Rgba color)
    {
        AddFrame(index, x, y, rotation, scaleX, scaleY, color, true);
    }

    // A rectangle: the frame stretched over it
    public void WriteRect(uint index, float x, float y, float width, float height, Rgba color)
    {
        WriteRect(index, x, y, width, height, color, color, color, color);
    }

    public void WriteRect(uint index, float x, float y, float width, float height, Rgba first, Rgba second, Rgba third, Rgba fourth)
    {
        SlotGroup.Slot frame = GetFrame(index);
        if (frame == null)
        {
            return;
        }
        // first to fourth colour go to top left, top right, bottom left and bottom right, the
        // order AddQuad gives texture coordinates.
        AddQuad(frame, x, y, x + width, y, x, y + height, x + width, y + height, first, second, third, fourth);
    }

    // A triangle mesh copied in, textured with frame 0; u, v are texture coordinates across the frame
    void IMeshWriter.Bind(IBufferAccessor buffer)
    {
        SlotGroup.Slot frame = GetFrame(0u);
        // A missing frame 0 or an empty mesh adds nothing.
        if (frame == null || buffer.VertexCount == 0)
        {
            return;
        }
        // Room for the whole mesh is reserved at once, so a mesh that does not fit is dropped
        // whole, never in part.
        if (!Reserve((int)buffer.VertexCount, (int)buffer.FaceCount))
        {
            return;
        }
        int firstVertex = vertexCount;
        for (uint i = 0; i < buffer.VertexCount; i++)
        {
            // Maps the mesh's 0 to 1 u and v into frame 0's rectangle; U0 0.25, U1 0.5 and u 0.5
            // give 0.375.
            float u = frame.U0 + (frame.U1 - frame.U0) * buffer.GetU(i);
            float v = frame.V0 + (frame.V1 - frame.V0) * buffer.GetV(i);
            AddVertex(buffer.GetX(i), buffer.GetY(i), u, v, buffer.GetColor(i));
        }
        for (uint f = 0; f < buffer.FaceCount; f++)
        {
            // Face indices count from the mesh's first vertex, so they are shifted by the vertex
            // count the batch had before the mesh.
            AddTriangle(frame.Texture, firstVertex + (int)buffer.GetIndex(f * 3), firstVertex + (int)buffer.GetIndex(f * 3 + 1), firstVertex + (int)buffer.GetIndex(f * 3 + 2));
        }
    }

    // Implementation

    private SlotGroup.Slot GetFrame(uint index)
    {
        // With no game loop the group stays null and is looked up again on the next call.
        if (group == null && GameEngine.Instance.GameLoop != null)
        {
            group = GameEngine.Instance.GameLoop.GetSlot(sheet);
        }
        // An unknown sheet or an index past its frames gives null, which each caller takes as
        // drawing nothing.
        if (group == null || index >= group.Count)
        {
            return null;
        }
        return group[index];
    }

    private void AddFrame(uint index, float x, float y, float rotation, float scaleX, float scaleY, Rgba colour, bool fromOrigin)
    {
        SlotGroup.Slot frame = GetFrame(index);
        // Unlike WriteLine and WriteRect, a frame whose texture is not loaded is skipped here
        // before any vertex is written.
        if (frame == null || frame.Texture == null)
        {
            return;
        }
        // The pivot is the frame's origin when fromOrigin is set, else its middle; corners are
        // placed around it, scaled, then turned about (x, y).
        float pivotX = fromOrigin ? frame.CenterX : frame.Width / 2f;
        float pivotY = fromOrigin ? frame.CenterY : frame.Height / 2f;
        // rotation is in degrees: a 10 by 20 frame with origin (5, 10) turned 90 degrees at (100,
        // 100) puts its top-left corner (-5, -10) at (110, 95).
        double radians = rotation * Math.PI / 180.0;
        float cos = (float)Math.Cos(radians);
        float sin = (float)Math.Sin(radians);
        // Corners go top left, top right, bottom left, bottom right, the order AddQuad gives
        // texture coordinates.
        float[] cornerX = { -pivotX, frame.Width - pivotX, -pivotX, frame.Width - pivotX };
        float[] cornerY = { -pivotY, -pivotY, frame.Height - pivotY, frame.Height - pivotY };
        float[] px = new float[4];
        float[] py = new float[4];
        for (int i = 0; i < 4; i++)
        {
            float cx = cornerX[i] * scaleX;
            float cy = cornerY[i] * scaleY;
            px[i] = x + cx * cos - cy * sin;
            py[i] = y + cx * sin + cy * cos;
        }
        AddQuad(frame, px[0], py[0], px[1], py[1], px[2], py[2], px[3], py[3], colour, colour, colour, colour);
    }

    private void AddQuad(SlotGroup.Slot frame, float x0, float y0, float x1, float y1, float x2, float y2, float x3, float y3, Rgba c0, Rgba c1, Rgba c2, Rgba c3)
    {
        AddQuad(frame.Texture, x0, y0, x1, y1, x2, y2, x3, y3, frame.U0, frame.V0, frame.U1, frame.V1, c0, c1, c2, c3);
    }

    /// <summary>
    /// Vertices 0 to 3 take (u0, v0), (u1, v0), (u0, v1), (u1, v1); triangles 0-1-2 and 2-1-3 share
    /// the 1-2 edge and wind the same way.
    /// </summary>
    private void AddQuad(TextureBase texture, float x0, float y0, float x1, float y1, float x2, float y2, float x3, float y3, float u0, float v0, float u1, float v1, Rgba c0, Rgba c1, Rgba c2, Rgba c3)
    {
        // A quad that cannot fit is dropped whole and nothing is written.
        if (!Reserve(4, 2))
        {
            return;
        }
        int first = vertexCount;
        AddVertex(x0, y0, u0, v0, c0);
        AddVertex(x1, y1, u1, v0, c1);
        AddVertex(x2, y2, u0, v1, c2);
        AddVertex(x3, y3, u1, v1, c3);
        AddTriangle(texture, first, first + 1, first + 2);
        AddTriangle(texture, first + 2, first + 1, first + 3);
    }

    private bool Reserve(int vertices, int triangles)
    {
        int neededVertices = vertexCount + vertices;
        int neededTriangles = triangleCount + triangles;
        // Indices are ushort, so a batch holds at most 65536 vertices, numbered 0 to 65535,
        // whatever fixedSize says.
        if (neededVertices > ushort.MaxValue + 1)
        {
            return false;
        }
        // positions holds two floats per vertex and indices three per triangle; texCoords and
        // colours are always resized in step with them and need no check.
        if (neededVertices * 2 <= positions.Length && neededTriangles * 3 <= indices.Length)
        {
            return true;
        }
        if (fixedSize)
        {
            return false;
        }
        // Growth at least doubles: positions.Length is twice the vertex room, so a full 4-vertex
        // batch (8 floats) grows to room for 8, and indices.Length * 2 / 3 likewise turns room for
        // 2 triangles into 4.
        int vertexRoom = Math.Max(neededVertices, positions.Length);
        int triangleRoom = Math.Max(neededTriangles, indices.Length * 2 / 3);
        Array.Resize(ref positions, vertexRoom * 2);
        Array.Resize(ref texCoords, vertexRoom * 2);
        Array.Resize(ref colours, vertexRoom * 4);
        Array.Resize(ref indices, triangleRoom * 3);
        return true;
    }

    private void AddVertex(float x, float y, float u, float v, Rgba colour)
    {
        // No bounds check here: Reserve must have made room first.
        positions[vertexCount * 2] = x;
        positions[vertexCount * 2 + 1] = y;
        texCoords[vertexCount * 2] = u;
        texCoords[vertexCount * 2 + 1] = v;
        colours[vertexCount * 4] = colour.Red;
        colours[vertexCount * 4 + 1] = colour.Green;
        colours[vertexCount * 4 + 2] = colour.Blue;
        colours[vertexCount * 4 + 3] = colour.Alpha;
        vertexCount++;
    }

    private void AddTriangle(TextureBase texture, int a, int b, int c)
    {
        // The cast to ushort keeps every value, since Reserve holds vertex numbers below 65536.
        indices[triangleCount * 3] = (ushort)a;
        indices[triangleCount * 3 + 1] = (ushort)b;
        indices[triangleCount * 3 + 2] = (ushort)c;
        triangleTextures.Add(texture);
        triangleCount++;
    }
}
