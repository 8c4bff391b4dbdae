/*
 * Stores an image as a flat byte array of red, green, blue and alpha bytes per pixel, rows laid
 * end to end, plus an anchor point in pixel units. The buffer can be padded up to power-of-two
 * sides, while BaseWidth and BaseHeight keep the requested size; Composite blends only that base
 * area. GetPixel and SetPixel bound-check their coordinates, but CopyRegion and Unpremultiply work
 * on the raw bytes directly. Compositing uses FloatColor.Blend, the same routine CanvasPainter
 * uses.
 */
using System;

/// <summary>
/// An RGBA pixel buffer with an anchor point, optionally padded to power-of-two dimensions.
/// </summary>
internal class PixelCanvas
{
    /// <summary>
    /// Requested size, which is smaller than the allocated size when padding was applied.
    /// </summary>
    private uint baseWidth;
    private uint baseHeight;
    /// <summary>
    /// Allocated size of the buffer; offsets and bound checks use these values.
    /// </summary>
    private uint width;
    private uint height;
    /// <summary>
    /// Holds width * height * 4 bytes, row-major, in RGBA order.
    /// </summary>
    private byte[] pixels;
    /// <summary>
    /// Anchor point in pixel units, which Crop and FlipVertical shift along with the image.
    /// </summary>
    private float centerX;
    private float centerY;

    /// <summary>
    /// Construct a copy of another canvas.
    /// </summary>
    public PixelCanvas(PixelCanvas source)
        : this(source.Width, source.Height, source.CenterX, source.CenterY, false)
    {
        // The chained constructor takes the source's allocated size with padding off, so the copy
        // has identical dimensions. The base size is then restored from the source.
        baseWidth = source.BaseWidth;
        baseHeight = source.BaseHeight;
        // Both buffers share one row width, so this copies the whole array row by row.
        source.CopyRegion(0, 0, source.Width, source.Height, this, 0, 0);
    }

    /// <summary>
    /// Construct a canvas anchored at its middle.
    /// </summary>
    public PixelCanvas(uint width, uint height, bool powerOfTwo = false)
        : this(width, height, width / 2f, height / 2f, powerOfTwo)
    {
    }

    /// <summary>
    /// Construct a canvas with the given size and anchor point.
    /// </summary>
    public PixelCanvas(uint width, uint height, float centerX, float centerY, bool powerOfTwo = false)
    {
        if (width == 0)
        {
            throw new EngineException(StringTable.Get(36237));
        }

        if (height == 0)
        {
            throw new EngineException(StringTable.Get(36267));
        }

        baseWidth = width;
        baseHeight = height;

        // Each side is rounded up on its own, so 100 by 60 becomes 128 by 64. The padding bytes
        // start at zero, which is transparent black.
        if (powerOfTwo)
        {
            this.width = NextPowerOfTwo(width);
            this.height = NextPowerOfTwo(height);
        }
        else
        {
            this.width = width;
            this.height = height;
        }

        pixels = new byte[this.width * this.height * BytesPerPixel];
        this.centerX = centerX;
        this.centerY = centerY;
    }

    public uint BaseWidth
    {
        get { return baseWidth; }
        set { baseWidth = value; }
    }

    public uint BaseHeight
    {
        get { return baseHeight; }
        set { baseHeight = value; }
    }

    public uint Width
    {
        get { return width; }
    }

    public uint Height
    {
        get { return height; }
    }

    public uint BytesPerPixel
    {
        get { return 4; }
    }

    public float CenterX
    {
        get { return centerX; }
        set { centerX = value; }
    }

    public float CenterY
    {
        get { return centerY; }
        set { centerY = value; }
    }

    /// <summary>
    /// Mirror the canvas top to bottom.
    /// </summary>
    public void FlipVertical()
    {
        for (uint top = 0; top < Height / 2; top++)
        {
            uint bottom = Height - 1 - top;
            for (uint x = 0; x < Width; x++)
            {
                Rgba swap = GetPixel(x, bottom);
                SetPixel(x, bottom, GetPixel(x, top));
                SetPixel(x, top, swap);
            }
        }

        // Mirrors the anchor vertically: with a height of 64, an anchor at 10 moves to 54.
        centerY = Height - centerY;
    }

    /// <summary>
    /// Make every pixel transparent black.
    /// </summary>
    public void Clear()
    {
        Fill(new Rgba((byte)0, (byte)0, (byte)0, (byte)0));
    }

    public void Fill(Rgba color)
    {
        for (uint y = 0; y < Height; y++)
        {
            for (uint x = 0; x < Width; x++)
            {
                SetPixel(x, y, color);
            }
        }
    }

    /// <summary>
    /// Return a pixel, or transparent black outside the canvas.
    /// </summary>
    public Rgba GetPixel(uint x, uint y)
    {
        // Coordinates are unsigned, so only the upper bounds need checking.
        if (!Contains(x, y))
        {
            return new Rgba((byte)0, (byte)0, (byte)0, (byte)0);
        }

        uint offset = GetOffset(x, y);
        return new Rgba(pixels[offset], pixels[offset + 1], pixels[offset + 2], pixels[offset + 3]);
    }

    /// <summary>
    /// Set a pixel; positions outside the canvas are ignored.
    /// </summary>
    public void SetPixel(uint x, uint y, Rgba color)
    {
        if (!Contains(x, y))
        {
            return;
        }

        uint offset = GetOffset(x, y);
        pixels[offset] = color.Red;
        pixels[offset + 1] = color.Green;
        pixels[offset + 2] = color.Blue;
        pixels[offset + 3] = color.Alpha;
    }

    /// <summary>
    /// Copy a rectangle of raw pixels into another canvas.
    /// </summary>
    public void CopyRegion(uint x, uint y, uint regionWidth, uint regionHeight, PixelCanvas target, uint targetX, uint targetY)
    {
        // Offsets go straight to Buffer.BlockCopy, so the rectangle has to lie inside both
        // canvases. Each side advances by its own row stride, which lets canvases of different
        // widths exchange regions.
        uint targetRow = target.GetOffset(targetX, targetY);
        uint sourceRow = GetOffset(x, y);
        uint rowBytes = regionWidth * BytesPerPixel;

        for (uint row = 0; row < regionHeight; row++)
        {
            Buffer.BlockCopy(pixels, (int)sourceRow, target.pixels, (int)targetRow, (int)rowBytes);
            targetRow += target.Width * BytesPerPixel;
            sourceRow += Width * BytesPerPixel;
        }
    }

    /// <summary>
    /// Blend the whole canvas onto another one.
    /// </summary>
    public void Composite(PixelCanvas target, uint targetX, uint targetY, Toggle blendMode)
    {
        // Uses the base size, so padding added for power-of-two sides is never blended onto the
        // target.
        CompositeRegion(0, 0, BaseWidth, BaseHeight, target, targetX, targetY, blendMode);
    }

    /// <summary>
    /// Blend a rectangle of this canvas onto another one.
    /// </summary>
    public void CompositeRegion(uint x, uint y, uint regionWidth, uint regionHeight, PixelCanvas target, uint targetX, uint targetY, Toggle blendMode)
    {
        for (uint row = 0; row < regionHeight; row++)
        {
            for (uint column = 0; column < regionWidth; column++)
            {
                Rgba source = GetPixel(x + column, y + row);
                Rgba destination = target.GetPixel(targetX + column, targetY + row);
                // Source pixels outside this canvas read as transparent, and target positions
                // outside the target are skipped, so a region may hang over either edge.
                target.SetPixel(targetX + column, targetY + row, FloatColor.Blend(source, destination, blendMode).ToColor);
            }
        }
    }

    /// <summary>
    /// Return the alpha-weighted average color of all visible pixels.
    /// </summary>
    public Rgb AverageColor()
    {
        float red = 0f;
        float green = 0f;
        float blue = 0f;
        float totalAlpha = 0f;

        for (uint y = 0; y < Height; y++)
        {
            for (uint x = 0; x < Width; x++)
            {
                Rgba pixel = GetPixel(x, y);
                // Fully transparent pixels are skipped, and the rest count by their alpha, so a
                // half-transparent pixel weighs half as much as an opaque one.
                if (pixel.Alpha != 0)
                {
                    totalAlpha += pixel.AlphaFraction;
                    red += pixel.RedFraction * pixel.AlphaFraction;
                    green += pixel.GreenFraction * pixel.AlphaFraction;
                    blue += pixel.BlueFraction * pixel.AlphaFraction;
                }
            }
        }

        // With no visible pixel there is nothing to average, so black is returned instead of
        // dividing by zero.
        if (totalAlpha == 0f)
        {
            return new Rgb((byte)0, (byte)0, (byte)0);
        }

        // Example: one opaque red pixel and one blue pixel with alpha 0.5 give red 1/1.5 and blue
        // 0.5/1.5 of 255, about 170 and 85.
        red = ClampChannel(red / totalAlpha * 255f);
        green = ClampChannel(green / totalAlpha * 255f);
        blue = ClampChannel(blue / totalAlpha * 255f);

        return new Rgb((byte)red, (byte)green, (byte)blue);
    }

    /// <summary>
    /// Divide the color channels by alpha.
    /// </summary>
    internal void Unpremultiply()
    {
        // Steps through the raw buffer four bytes at a time over the whole allocated area, padding
        // included.
        uint offset = 0;
        for (uint index = 0; index < Width * Height; index++)
        {
            byte alpha = pixels[offset + 3];
            pixels[offset] = Unpremultiply(pixels[offset], alpha);
            pixels[offset + 1] = Unpremultiply(pixels[offset + 1], alpha);
            pixels[offset + 2] = Unpremultiply(pixels[offset + 2], alpha);
            offset += 4;
        }
    }

    internal byte[] GetBytes()
    {
        // Returns the internal array itself, so writes through it change the canvas.
        return pixels;
    }

    /// <summary>
    /// Find the smallest rectangle holding every non-transparent pixel.
    /// </summary>
    public void GetBounds(out uint left, out uint top, out uint right, out uint bottom)
    {
        // Starts from an inverted box. Unless the canvas is a single pixel, it stays inverted when
        // no pixel is visible, which Crop tests for.
        left = Width - 1;
        top = Height - 1;
        right = 0;
        bottom = 0;

        for (uint y = 0; y < Height; y++)
        {
            for (uint x = 0; x < Width; x++)
            {
                if (GetPixel(x, y).Alpha == 0)
                {
                    continue;
                }

                if (top > y)
                {
                    top = y;
                }

                if (left > x)
                {
                    left = x;
                }

                if (bottom < y)
                {
                    bottom = y;
                }

                if (right < x)
                {
                    right = x;
                }
            }
        }
    }

    /// <summary>
    /// Return a new canvas trimmed to the visible pixels, keeping the anchor point in place.
    /// </summary>
    public PixelCanvas Crop()
    {
        uint left, top, right, bottom;
        GetBounds(out left, out top, out right, out bottom);

        // No visible pixel: keep a single clear one.
        if (right < left || bottom < top)
        {
            // Collapses the box to one pixel at the origin, because right and bottom are still 0.
            left = right;
            top = bottom;
        }

        // The anchor moves by the removed margins. An anchor at (32, 32) with visible pixels
        // starting at (10, 4) becomes (22, 28) in the cropped canvas.
        PixelCanvas cropped = new PixelCanvas(right - left + 1, bottom - top + 1, CenterX - left, CenterY - top, false);
        CopyRegion(left, top, cropped.Width, cropped.Height, cropped, 0, 0);
        return cropped;
    }

    private uint GetOffset(uint x, uint y)
    {
        // Example: with a width of 128, pixel (3, 2) starts at byte (3 + 256) * 4 = 1036.
        return (x + y * width) * BytesPerPixel;
    }

    private bool Contains(uint x, uint y)
    {
        return x < width && y < height;
    }

    private static float ClampChannel(float value)
    {
        if (value < 0f)
        {
            value = 0f;
        }

        if (value > 255f)
        {
            value = 255f;
        }

        return value;
    }

    private static byte Unpremultiply(byte channel, byte alpha)
    {
        if (alpha == 0)
        {
            return channel;
        }

        // Scales a channel back up by alpha: channel 64 with alpha 128 gives 64 * 255 / 128 = 127
        // in integer division. Alpha 0 leaves the channel as it is.
        return (byte)(channel * 255 / alpha);
    }

    private static uint NextPowerOfTwo(uint value)
    {
        // Doubles from 1 until the value is reached, so 100 gives 128 and 64 stays 64.
        uint result = 1;
        while (result < value)
        {
            result *= 2;
        }

        return result;
    }
}
