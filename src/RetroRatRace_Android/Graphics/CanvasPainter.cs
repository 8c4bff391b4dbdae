/// <summary>
/// Draws onto a canvas by blending each pixel with what is already there.
/// </summary>
internal class CanvasPainter
{
    private PixelCanvas canvas;
    private Toggle blendMode;

    public CanvasPainter(PixelCanvas canvas)
    {
        // Goes through the Canvas setter, so a null canvas is rejected at construction and
        // BlendPixel can use Canvas without checks.
        Canvas = canvas;
    }

    public PixelCanvas Canvas
    {
        get { return canvas; }
        set
        {
            if (value == null)
            {
                throw new EngineException(StringTable.Get(36336));
            }

            canvas = value;
        }
    }

    public Toggle BlendMode
    {
        get { return blendMode; }
        set { blendMode = value; }
    }

    /// <summary>
    /// Reads the current pixel and blends the new color over it with BlendMode. It writes the byte
    /// result back; outside the canvas the read gives transparent black and the write is dropped.
    /// </summary>
    public void BlendPixel(uint x, uint y, Rgba color)
    {
        Rgba existing = Canvas.GetPixel(x, y);
        FloatColor blended = FloatColor.Blend(color, existing, blendMode);
        Canvas.SetPixel(x, y, blended.ToColor);
    }
}
