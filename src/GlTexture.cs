/*
 * Wraps one OpenGL ES 1.1 texture name. UploadPixels checks the canvas size against the device
 * limit, creates and configures the texture, and copies RGBA bytes into it. ReleaseTexture and
 * Dispose delete the texture and reset the handle to zero. Each draw method first checks IsLoaded
 * on the texture it will bind and returns silently if it is not loaded. Draw renders an indexed
 * mesh, while DrawRegion and DrawTransformed fill two static arrays with a four-vertex quad and
 * its UV corners and draw them as a triangle strip.
 */
using System;
using OpenTK.Graphics.ES11;

internal class GlTexture : TextureBase
{
    public GlTexture(SlotGroup group) : base(group)
    {
    }

    ~GlTexture()
    {
    }

    // Non-public implementation

    int m_intTexture = 0;
    private const int QuadVertexCount = 4;
    /// <summary>
    /// Set once disposal has run, so a second Dispose neither deletes again nor calls the base
    /// again.
    /// </summary>
    private bool m_isDisposed;

    // Protected implementation

    protected override void Dispose(bool disposing)
    {
        if (m_isDisposed)
        {
            return;
        }

        ReleaseTexture();
        m_isDisposed = true;
        base.Dispose(disposing);
    }

    protected override void UploadPixels(PixelCanvas canvas, bool repeat, bool nearest)
    {
        // The texture from any earlier upload is deleted first, so a new upload replaces the old
        // texture name.
        ReleaseTexture();

        // Each side is checked against the limit the device reports. For example, a canvas 4096
        // wide on a device reporting 2048 throws before a new texture is generated.
        if (canvas.Width > MaxTextureSize())
        {
            throw new EngineException(StringTable.Get(35187) + canvas.Width.ToString() + StringTable.Get(35169) + MaxTextureSize().ToString() + StringTable.Get(6642));
        }

        if (canvas.Height > MaxTextureSize())
        {
            throw new EngineException(StringTable.Get(35187) + canvas.Height.ToString() + StringTable.Get(35169) + MaxTextureSize().ToString() + StringTable.Get(6642));
        }

        // Uploaded rows are read with one-byte alignment, so no padding is assumed at the end of
        // each row.
        GL.PixelStore(All.UnpackAlignment, 1);
        GlErrorChecker.CheckErrors();

        GL.GenTextures(1, out m_intTexture);
        GlErrorChecker.CheckErrors();
        Logger.Instance.LogWarning(StringTable.Get(35211) + m_intTexture.ToString());

        // Zero is never a valid texture name, so zero here means generation failed.
        if (m_intTexture == 0)
        {
            throw new EngineException(StringTable.Get(35232));
        }

        // The texture must be bound first, because the parameter and image calls below act on the
        // bound texture.
        GL.BindTexture(All.Texture2D, m_intTexture);
        GlErrorChecker.CheckErrors();

        int wrap;
        // Repeat tiles the image for UVs outside zero to one; clamping stretches the edge texels
        // instead. The same mode applies on both axes.
        if (repeat)
        {
            wrap = (int)All.Repeat;
        }
        else
        {
            wrap = (int)All.ClampToEdge;
        }
        GL.TexParameter(All.Texture2D, All.TextureWrapS, wrap);
        GlErrorChecker.CheckErrors();
        GL.TexParameter(All.Texture2D, All.TextureWrapT, wrap);
        GlErrorChecker.CheckErrors();

        int filter;
        // Nearest keeps hard pixel edges and linear blends neighbouring texels. Neither filter
        // uses mipmaps, so one image level is enough.
        if (nearest)
        {
            filter = (int)All.Nearest;
        }
        else
        {
            filter = (int)All.Linear;
        }
        GL.TexParameter(All.Texture2D, All.TextureMagFilter, filter);
        GlErrorChecker.CheckErrors();
        GL.TexParameter(All.Texture2D, All.TextureMinFilter, filter);
        GlErrorChecker.CheckErrors();

        int format = (int)All.Rgba;
        // GL reads width × height × 4 bytes from GetBytes; a 64 × 32 canvas needs 8192 bytes.
        GL.TexImage2D(All.Texture2D, 0, format, (int)canvas.Width, (int)canvas.Height, 0, All.Rgba, All.UnsignedByte, canvas.GetBytes());
    }

    protected override void ReleaseTexture()
    {
        // Unbinding before deleting leaves no stale binding. Resetting the handle afterwards makes
        // IsLoaded false and makes later calls no-ops.
        if (m_intTexture != 0)
        {
            GL.BindTexture(All.Texture2D, 0);
            GL.DeleteTextures(1, ref m_intTexture);
            Logger.Instance.LogWarning(StringTable.Get(35316) + m_intTexture.ToString());
        }

        m_intTexture = 0;
    }

    // Public implementation

    public override bool IsLoaded
    {
        get
        {
            if (m_intTexture == 0)
            {
                return false;
            }

            // A nonzero handle counts as loaded only while GL still recognises it as a texture
            // name.
            return GL.IsTexture(m_intTexture);
        }
    }

    public override void Draw(IMeshSource mesh)
    {
        if (!IsLoaded)
        {
            return;
        }

        GL.Enable(All.Blend);
        GL.Enable(All.Texture2D);
        GL.BindTexture(All.Texture2D, m_intTexture);

        // vertex positions
        GL.VertexPointer(2, All.Float, 0, mesh.Positions);
        GL.EnableClientState(All.VertexArray);

        // texture coordinates
        GL.TexCoordPointer(2, All.Float, 0, mesh.TexCoords);
        GL.EnableClientState(All.TextureCoordArray);

        // A single colour turns off the per-vertex colour array and sets one constant colour;
        // otherwise each vertex supplies four unsigned bytes.
        if (mesh.HasSingleColor)
        {
            Rgba colour = mesh.SingleColor;
            GL.DisableClientState(All.ColorArray);
            GL.Color4(colour.Red, colour.Green, colour.Blue, colour.Alpha);
        }
        else
        {
            GL.ColorPointer(4, All.UnsignedByte, 0, mesh.VertexColors);
            GL.EnableClientState(All.ColorArray);
        }

        // Indices are unsigned shorts, three per triangle, so a two-triangle mesh draws six
        // indices.
        GL.DrawElements(All.Triangles, (int)mesh.TriangleCount * 3, All.UnsignedShort, mesh.Indices);
        GL.DisableClientState(All.TextureCoordArray);
        GL.Disable(All.Texture2D);
        GL.DisableClientState(All.ColorArray);
        GlErrorChecker.CheckErrors();
    }

    // Protected implementation

    protected override void DrawRegion(TextureBase texture, float x, float y, float width, float height)
    {
        if (!texture.IsLoaded)
        {
            return;
        }

        GL.Enable(All.Blend);
        GL.Enable(All.Texture2D);
        GL.BindTexture(All.Texture2D, (texture as GlTexture).m_intTexture);

        // The UV rectangle comes from the texture argument and is matched corner by corner with
        // the screen quad from (x, y) to (x + width, y + height).
        SetupQuadUV(UVLeft(texture), UVBottom(texture), UVRight(texture), UVTop(texture));
        SetupQuad(x, y, x + width, y + height);

        // vertex positions
        GL.VertexPointer(2, All.Float, 0, m_floaty);
        GL.EnableClientState(All.VertexArray);

        // texture coordinates
        GL.TexCoordPointer(2, All.Float, 0, m_floatyUV);
        GL.EnableClientState(All.TextureCoordArray);

        GL.DisableClientState(All.ColorArray);
        // GL reads the shared client arrays at draw time, so they must not be refilled between
        // setup and this call.
        GL.DrawArrays(All.TriangleStrip, 0, QuadVertexCount);
        GL.DisableClientState(All.TextureCoordArray);
        GL.Disable(All.Texture2D);
        GlErrorChecker.CheckErrors();
    }

    protected override void DrawTransformed(TextureBase texture, float x, float y, float angle, float xscale, float yscale, float pivotx, float pivoty)
    {
        if (!texture.IsLoaded)
        {
            return;
        }

        GL.Enable(All.Blend);
        GL.Enable(All.Texture2D);
        GL.BindTexture(All.Texture2D, (texture as GlTexture).m_intTexture);

        // Pushing saves the current matrix, so the transforms below affect only this quad until
        // PopMatrix restores it.
        GL.PushMatrix();
        GL.Translate(x, y, 0.0f);

        if (angle != 0.0f)
        {
            GL.Rotate(angle, 0.0f, 0.0f, 1.0f);
        }

        if (xscale != 1.0f || yscale != 1.0f)
        {
            GL.Scale(xscale, yscale, 0.0f);
        }

        // Vertices are transformed in reverse order: shifted by the pivot, scaled, rotated about
        // z, then moved to (x, y), so the pivot lands at (x, y). With pivot (16, 16) at (100, 100)
        // and no rotation or scale, the quad starts at (84, 84).
        GL.Translate(-pivotx, -pivoty, 0.0f);

        SetupQuadUV(UVLeft(texture), UVBottom(texture), UVRight(texture), UVTop(texture));
        // The quad's size comes from this object's ActualWidth and ActualHeight, not from the
        // texture argument.
        SetupQuad(0.0f, 0.0f, ActualWidth, ActualHeight);

        // vertex positions
        GL.VertexPointer(2, All.Float, 0, m_floaty);
        GL.EnableClientState(All.VertexArray);

        // texture coordinates
        GL.TexCoordPointer(2, All.Float, 0, m_floatyUV);
        GL.EnableClientState(All.TextureCoordArray);

        GL.DisableClientState(All.ColorArray);
        GL.DrawArrays(All.TriangleStrip, 0, QuadVertexCount);
        GL.DisableClientState(All.TextureCoordArray);
        GL.PopMatrix();
        GL.Disable(All.Texture2D);
        GlErrorChecker.CheckErrors();
    }

    // Private implementation

    private static float[] m_floaty = new float[8];
    /// <summary>
    /// Both arrays are static and shared by every instance; each holds four x, y pairs that are
    /// rebuilt before each quad draw.
    /// </summary>
    private static float[] m_floatyUV = new float[8];

    /// <summary>
    /// Read from GL on every call rather than cached.
    /// </summary>
    private UInt32 MaxTextureSize()
    {
        // To obtain real info specific to this device.

        Int32 size = 0;
        GL.GetInteger(All.MaxTextureSize, out size);

        return (UInt32)size;
    }

    /// <summary>
    /// Corners go left-bottom, right-bottom, left-top, right-top, which a triangle strip turns into
    /// two triangles covering the rectangle.
    /// </summary>
    private void SetupQuadUV(float LEFT, float BOTTOM, float RIGHT, float TOP)
    {
        m_floatyUV[0] = LEFT;
        m_floatyUV[1] = BOTTOM;
        m_floatyUV[2] = RIGHT;
        m_floatyUV[3] = BOTTOM;
        m_floatyUV[4] = LEFT;
        m_floatyUV[5] = TOP;
        m_floatyUV[6] = RIGHT;
        m_floatyUV[7] = TOP;
    }

    /// <summary>
    /// Uses the same corner order as SetupQuadUV, so vertex i samples UV corner i. SetupQuad(10,
    /// 20, 30, 40) gives (10,20), (30,20), (10,40), (30,40).
    /// </summary>
    private void SetupQuad(float startx, float starty, float endx, float endy)
    {
        m_floaty[0] = startx;
        m_floaty[1] = starty;
        m_floaty[2] = endx;
        m_floaty[3] = starty;
        m_floaty[4] = startx;
        m_floaty[5] = endy;
        m_floaty[6] = endx;
        m_floaty[7] = endy;
    }
}
