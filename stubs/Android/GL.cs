// Stands in for Xamarin's OpenTK.Graphics.ES11 (GL and All): draws nothing, hands out texture ids, answers NoError and a max texture size.
using System;
using System.Collections.Generic;

namespace OpenTK.Graphics.ES11
{
    // Values as OpenGL ES 1.1's.
    public enum All
    {
        NoError = 0,
        Zero = 0,
        One = 1,
        Triangles = 0x0004,
        TriangleStrip = 0x0005,
        SrcAlpha = 0x0302,
        OneMinusSrcAlpha = 0x0303,
        Blend = 0x0BE2,
        ScissorTest = 0x0C11,
        UnpackAlignment = 0x0CF5,
        MaxTextureSize = 0x0D33,
        Texture2D = 0x0DE1,
        UnsignedByte = 0x1401,
        UnsignedShort = 0x1403,
        Float = 0x1406,
        Modelview = 0x1700,
        Projection = 0x1701,
        Rgba = 0x1908,
        Nearest = 0x2600,
        Linear = 0x2601,
        TextureMagFilter = 0x2800,
        TextureMinFilter = 0x2801,
        TextureWrapS = 0x2802,
        TextureWrapT = 0x2803,
        Repeat = 0x2901,
        VertexArray = 0x8074,
        ColorArray = 0x8076,
        TextureCoordArray = 0x8078,
        ClampToEdge = 0x812F
    }

    [Flags]
    public enum ClearBufferMask
    {
        ColorBufferBit = 0x4000
    }

    public static class GL
    {
        // What the device reports as GL_MAX_TEXTURE_SIZE.
        public const int MaxTextureSizeValue = 2048;

        static readonly HashSet<int> textures = new HashSet<int>();
        static int nextTexture = 1;

        public static All GetError()
        {
            // Always NoError here, where OpenGL ES returns and clears the oldest error it has
            // recorded.
            return All.NoError;
        }

        public static void GetInteger(All pname, out int @params)
        {
            // Only MaxTextureSize gets a value (2048); any other query yields 0, where a device
            // returns its real setting.
            @params = pname == All.MaxTextureSize ? MaxTextureSizeValue : 0;
        }

        public static void PixelStore(All pname, int param)
        {
        }

        public static void GenTextures(int n, out int textureId)
        {
            textureId = nextTexture++;
            textures.Add(textureId);
        }

        public static void DeleteTextures(int n, ref int textureId)
        {
            textures.Remove(textureId);
        }

        public static bool IsTexture(int texture)
        {
            return textures.Contains(texture);
        }

        public static void BindTexture(All target, int texture)
        {
        }

        public static void TexParameter(All target, All pname, int param)
        {
        }

        /// <summary>
        /// Uploads nothing: the pixels are ignored, unlike GL, which copies them into the bound
        /// texture.
        /// </summary>
        public static void TexImage2D<T>(All target, int level, int internalformat, int width, int height, int border, All format, All type, T[] pixels) where T : struct
        {
        }

        public static void Enable(All cap)
        {
        }

        public static void Disable(All cap)
        {
        }

        public static void EnableClientState(All array)
        {
        }

        public static void DisableClientState(All array)
        {
        }

        public static void VertexPointer<T>(int size, All type, int stride, T[] pointer) where T : struct
        {
        }

        public static void TexCoordPointer<T>(int size, All type, int stride, T[] pointer) where T : struct
        {
        }

        public static void ColorPointer<T>(int size, All type, int stride, T[] pointer) where T : struct
        {
        }

        public static void Color4(byte red, byte green, byte blue, byte alpha)
        {
        }

        /// <summary>
        /// Draws nothing; the drawing and state calls in this class have no effect, so nothing is
        /// ever rendered.
        /// </summary>
        public static void DrawArrays(All mode, int first, int count)
        {
        }

        public static void DrawElements<T>(All mode, int count, All type, T[] indices) where T : struct
        {
        }

        public static void PushMatrix()
        {
        }

        public static void PopMatrix()
        {
        }

        public static void Translate(float x, float y, float z)
        {
        }

        public static void Rotate(float angle, float x, float y, float z)
        {
        }

        public static void Scale(float x, float y, float z)
        {
        }

        public static void BlendFunc(All sfactor, All dfactor)
        {
        }

        public static void Viewport(int x, int y, int width, int height)
        {
        }

        public static void Scissor(int x, int y, int width, int height)
        {
        }

        public static void MatrixMode(All mode)
        {
        }

        public static void LoadIdentity()
        {
        }

        public static void Ortho(float left, float right, float bottom, float top, float zNear, float zFar)
        {
        }

        public static void ClearColor(float red, float green, float blue, float alpha)
        {
        }

        public static void Clear(ClearBufferMask mask)
        {
        }

        public static void Flush()
        {
        }
    }
}
