using System;
using System.Collections.Generic;

/// <summary>
/// Paints gradients and edge fades centred on the canvas.
/// </summary>
internal class GradientPainter : CanvasPainter
{
    public GradientPainter(PixelCanvas canvas)
        : base(canvas)
    {
    }

    /// <summary>
    /// Fill a radial gradient from the centre outwards; pixels beyond the radius are left alone.
    /// </summary>
    public void FillRadialGradient(FloatColor inner, FloatColor outer, float radius = 1f)
    {
        float halfWidth = Canvas.Width / 2f;
        float halfHeight = Canvas.Height / 2f;

        for (uint y = 0; y < Canvas.Height; y++)
        {
            for (uint x = 0; x < Canvas.Width; x++)
            {
                // Pixel centres are normalised per axis to -1..1 at the edges. On a 4-wide canvas,
                // x = 0 gives -0.75 and x = 3 gives 0.75. A non-square canvas therefore gets an
                // ellipse touching all four edges.
                float dx = (x + 0.5f - halfWidth) / halfWidth;
                float dy = (y + 0.5f - halfHeight) / halfHeight;
                // Dividing by radius scales the gradient: 0.5 reaches the outer color halfway to
                // the edge. A radius of 0 makes every distance infinite or NaN, so nothing is
                // painted.
                float distance = (float)Math.Sqrt(dx * dx + dy * dy) / radius;

                // Pixels in the corners beyond the ellipse keep their current color.
                if (distance <= 1f)
                {
                    BlendPixel(x, y, inner.Lerp(outer, distance).ToColor);
                }
            }
        }
    }

    /// <summary>
    /// Fill a radial gradient defined by color stops.
    /// </summary>
    public void FillRadialStops(SortedList<float, FloatColor> stops)
    {
        float halfWidth = Canvas.Width / 2f;
        float halfHeight = Canvas.Height / 2f;

        for (uint y = 0; y < Canvas.Height; y++)
        {
            for (uint x = 0; x < Canvas.Width; x++)
            {
                float dx = (x + 0.5f - halfWidth) / halfWidth;
                float dy = (y + 0.5f - halfHeight) / halfHeight;
                // There is no radius here; stop positions are read as this distance, 0 at the
                // centre and 1 at the edge midpoints.
                float distance = (float)Math.Sqrt(dx * dx + dy * dy);

                if (distance <= 1f)
                {
                    // Positions outside the stop range sample as transparent. Blending that keeps
                    // the pixel, but turns a fully transparent pixel's color channels to black.
                    BlendPixel(x, y, FloatColor.SampleGradient(stops, distance));
                }
            }
        }
    }

    /// <summary>
    /// Fill a gradient running from the vertical centre line out to the left and right edges.
    /// </summary>
    public void FillHorizontalGradient(FloatColor inner, FloatColor outer, float width = 1f, bool clip = false)
    {
        float halfWidth = Canvas.Width / 2f;

        for (uint y = 0; y < Canvas.Height; y++)
        {
            for (uint x = 0; x < Canvas.Width; x++)
            {
                // The distance is 0 on the vertical centre line and about 1 at the side edges,
                // then divided by width. Without clip, a width of 0.25 drives it near 4 at the
                // edges, and Lerp extrapolates beyond the outer color.
                float distance = Math.Abs((x + 0.5f - halfWidth) / halfWidth) / width;

                if (!clip || distance <= 1f)
                {
                    BlendPixel(x, y, inner.Lerp(outer, distance).ToColor);
                }
            }
        }
    }

    /// <summary>
    /// Fill a gradient running from the horizontal centre line out to the top and bottom edges.
    /// </summary>
    public void FillVerticalGradient(FloatColor inner, FloatColor outer, float height = 1f, bool clip = false)
    {
        float halfHeight = Canvas.Height / 2f;

        for (uint y = 0; y < Canvas.Height; y++)
        {
            // The distance depends only on the row, so it is computed once per row.
            float distance = Math.Abs((y + 0.5f - halfHeight) / halfHeight) / height;

            for (uint x = 0; x < Canvas.Width; x++)
            {
                if (!clip || distance <= 1f)
                {
                    BlendPixel(x, y, inner.Lerp(outer, distance).ToColor);
                }
            }
        }
    }

    /// <summary>
    /// Fill a horizontal gradient whose colors and width change from the top row to the bottom row.
    /// </summary>
    public void FillHorizontalBlend(FloatColor topInner, FloatColor topOuter, float topWidth, FloatColor bottomInner, FloatColor bottomOuter, float bottomWidth)
    {
        float halfWidth = Canvas.Width / 2f;

        for (uint y = 0; y < Canvas.Height; y++)
        {
            // Progress runs from 0 on the top row to 1 on the bottom. For example, row 2 of a
            // 5-row canvas gives 0.5.
            float progress = y / (Canvas.Height - 1f);
            float width = topWidth + (bottomWidth - topWidth) * progress;
            FloatColor inner = topInner.Lerp(bottomInner, progress);
            FloatColor outer = topOuter.Lerp(bottomOuter, progress);

            for (uint x = 0; x < Canvas.Width; x++)
            {
                float distance = Math.Abs((x + 0.5f - halfWidth) / halfWidth) / width;
                // There is no clipping here; each row uses its own interpolated width.
                BlendPixel(x, y, inner.Lerp(outer, distance).ToColor);
            }
        }
    }

    /// <summary>
    /// Fill a vertical gradient whose colors and height change from the left column to the right column.
    /// </summary>
    public void FillVerticalBlend(FloatColor leftInner, FloatColor leftOuter, float leftHeight, FloatColor rightInner, FloatColor rightOuter, float rightHeight)
    {
        float halfHeight = Canvas.Height / 2f;

        for (uint y = 0; y < Canvas.Height; y++)
        {
            for (uint x = 0; x < Canvas.Width; x++)
            {
                float progress = x / (Canvas.Width - 1f);
                float height = leftHeight + (rightHeight - leftHeight) * progress;
                FloatColor inner = leftInner.Lerp(rightInner, progress);
                FloatColor outer = leftOuter.Lerp(rightOuter, progress);
                float distance = Math.Abs((y + 0.5f - halfHeight) / halfHeight) / height;
                BlendPixel(x, y, inner.Lerp(outer, distance).ToColor);
            }
        }
    }

    /// <summary>
    /// Fade the alpha of the top rows towards transparent.
    /// </summary>
    public void FadeTop(uint rows)
    {
        // Zero rows returns early, which also keeps the division below away from zero.
        if (rows == 0)
        {
            return;
        }

        // Clamping keeps the loop inside the canvas.
        if (rows > Canvas.Height)
        {
            rows = Canvas.Height;
        }

        for (uint y = 0; y < rows; y++)
        {
            for (uint x = 0; x < Canvas.Width; x++)
            {
                Rgba color = Canvas.GetPixel(x, y);
                // Alpha is scaled by y / rows with integer division, so row 0 becomes fully
                // transparent. With 4 rows, alpha 200 becomes 0, 50, 100 and 150. Only alpha is
                // written, directly, so BlendMode has no effect.
                color.Alpha = (byte)(color.Alpha * y / rows);
                Canvas.SetPixel(x, y, color);
            }
        }
    }

    /// <summary>
    /// Fade the alpha of the bottom rows towards transparent.
    /// </summary>
    public void FadeBottom(uint rows)
    {
        if (rows == 0)
        {
            return;
        }

        if (rows > Canvas.Height)
        {
            rows = Canvas.Height;
        }

        for (uint step = 0; step < rows; step++)
        {
            // Step 0 is the last row, so the bottom edge becomes fully transparent.
            uint y = Canvas.Height - step - 1;
            for (uint x = 0; x < Canvas.Width; x++)
            {
                Rgba color = Canvas.GetPixel(x, y);
                color.Alpha = (byte)(color.Alpha * step / rows);
                Canvas.SetPixel(x, y, color);
            }
        }
    }

    /// <summary>
    /// Fade the alpha of the left columns towards transparent.
    /// </summary>
    public void FadeLeft(uint columns)
    {
        if (columns == 0)
        {
            return;
        }

        if (columns > Canvas.Width)
        {
            columns = Canvas.Width;
        }

        for (uint y = 0; y < Canvas.Height; y++)
        {
            for (uint x = 0; x < columns; x++)
            {
                Rgba color = Canvas.GetPixel(x, y);
                // Column 0 becomes fully transparent and column columns - 1 keeps (columns - 1) /
                // columns of its alpha.
                color.Alpha = (byte)(color.Alpha * x / columns);
                Canvas.SetPixel(x, y, color);
            }
        }
    }

    /// <summary>
    /// Fade the alpha of the right columns towards transparent.
    /// </summary>
    public void FadeRight(uint columns)
    {
        if (columns == 0)
        {
            return;
        }

        if (columns > Canvas.Width)
        {
            columns = Canvas.Width;
        }

        for (uint y = 0; y < Canvas.Height; y++)
        {
            for (uint step = 0; step < columns; step++)
            {
                // Step 0 is the rightmost column, which becomes fully transparent.
                uint x = Canvas.Width - step - 1;
                Rgba color = Canvas.GetPixel(x, y);
                color.Alpha = (byte)(color.Alpha * step / columns);
                Canvas.SetPixel(x, y, color);
            }
        }
    }
}
