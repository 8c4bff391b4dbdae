/*
 * Keeps one SlotGroup per sheet id, created on demand by Prepare, each holding the loaded
 * textures, the frame slots cut from them and optional font metrics. VisitTile, VisitRow and
 * VisitCell read a PixelCanvas and create or cut texture regions. Each resulting slot also stores
 * the rectangle's average colour and brightness variance, worked out by Measure. Lookups go
 * through GetFrame, which yields null for an unknown sheet, an unknown frame or a slot without a
 * texture. So the size getters return 0 and the draw calls return without drawing for such frames.
 */
using System;
using System.Collections.Generic;

// The renderer's sprite sheets and fonts: loads their frames into textures, answers their sizes and draws them
internal class LayoutEngine
{
    private List<SlotGroup> groups = new List<SlotGroup>();
    /// <summary>
    /// Returned for sheets without metrics, so callers always get an object back.
    /// </summary>
    private static readonly FontMetrics NoFont = new FontMetrics(0u, 0f, 0f, new List<KerningPair>(), 0u);

    public LayoutEngine(GameRenderer renderer)
    {
    }

    // Number of sheet ids in use (the highest id + 1)
    public uint LayoutVersion
    {
        get { return (uint)groups.Count; }
    }

    /// <summary>
    /// Each group releases its textures before the list is emptied, which brings LayoutVersion back
    /// to 0.
    /// </summary>
    public void Dispose()
    {
        foreach (SlotGroup group in groups)
        {
            group.Clear();
        }
        groups.Clear();
    }

    public SlotGroup GetSlotGroup(uint font)
    {
        // Out-of-range ids give null instead of throwing; unlike Prepare, this never creates a
        // group.
        if (font >= groups.Count)
        {
            return null;
        }
        return groups[(int)font];
    }

    /// <summary>
    /// Clears the group's contents but keeps its entry, so the ids of later sheets do not shift.
    /// </summary>
    public void Unload(uint font)
    {
        SlotGroup group = GetSlotGroup(font);
        if (group != null)
        {
            group.Clear();
        }
    }

    public bool IsVisited(uint font)
    {
        SlotGroup group = GetSlotGroup(font);
        return group != null && group.IsLoaded;
    }

    // A frame with a texture of its own
    public void VisitTile(uint font, uint id, PixelCanvas canvas, float centerX, float centerY, bool repeat, bool nearest)
    {
        SlotGroup group = Prepare(font);
        TextureBase texture = Services.CreateTexture(group);
        texture.Load(canvas, repeat, nearest);
        group.AddTexture(texture);
        group.SetSlot(id, CreateSlot(group, texture, canvas, 0u, 0u, canvas.BaseWidth, canvas.BaseHeight, centerX, centerY));
    }

    // The sheet's texture: frame id is the cell at (x, y), and every frame cut before with VisitCell is on it
    public void VisitRow(uint font, uint id, PixelCanvas canvas, uint x, uint y, float centerX, float centerY, bool repeat, bool nearest)
    {
        SlotGroup group = Prepare(font);
        TextureBase texture = Services.CreateTexture(group);
        texture.Load(canvas, repeat, nearest);
        group.AddTexture(texture);
        group.SetSlot(id, CreateSlot(group, texture, canvas, x, y, canvas.BaseWidth, canvas.BaseHeight, centerX, centerY));
        group.AttachPending(texture);
    }

    // A frame at (x, y) of the sheet texture that VisitRow brings later
    public void VisitCell(uint font, uint id, PixelCanvas canvas, uint x, uint y, float centerX, float centerY)
    {
        SlotGroup group = Prepare(font);
        TextureBase region = Services.CreateTexture(group);
        region.SetRegion(region, x, y, canvas.BaseWidth, canvas.BaseHeight);
        Rgb snapshot;
        float variance;
        Measure(canvas, 0u, 0u, canvas.BaseWidth, canvas.BaseHeight, out snapshot, out variance);
        group.SetSlot(id, new SlotGroup.Slot(region, centerX, centerY, snapshot, variance));
    }

    public void SetFontMetrics(uint font, FontMetrics metrics)
    {
        Prepare(font).Metrics = metrics;
    }

    public FontMetrics GetFontMetrics(uint font)
    {
        SlotGroup group = GetSlotGroup(font);
        // A sheet that exists but has had no SetFontMetrics call also gets NoFont.
        if (group == null || group.Metrics == null)
        {
            return NoFont;
        }
        return group.Metrics;
    }

    // Width of a frame in pixels
    public float GetTotal(uint font, uint glyph)
    {
        SlotGroup.Slot slot = GetFrame(font, glyph);
        return slot == null ? 0f : slot.Width;
    }

    // Vertical origin of a frame in pixels
    public float GetAverage(uint font, uint glyph)
    {
        SlotGroup.Slot slot = GetFrame(font, glyph);
        return slot == null ? 0f : slot.CenterY;
    }

    // Horizontal origin of a frame in pixels
    public float GetMaximum(uint font, uint glyph)
    {
        SlotGroup.Slot slot = GetFrame(font, glyph);
        return slot == null ? 0f : slot.CenterX;
    }

    // Height of a frame in pixels
    public float GetSpriteHeight(uint font, uint glyph)
    {
        SlotGroup.Slot slot = GetFrame(font, glyph);
        return slot == null ? 0f : slot.Height;
    }

    public float GetVariance(uint font, uint glyph)
    {
        SlotGroup.Slot slot = GetFrame(font, glyph);
        return slot == null ? 0f : slot.Variance;
    }

    public Rgb GetSnapshot(uint font, uint glyph)
    {
        SlotGroup.Slot slot = GetFrame(font, glyph);
        return slot == null ? new Rgb((byte)0, (byte)0, (byte)0) : slot.Snapshot;
    }

    public void DrawSprite(uint font, uint id, float x, float y, float scale)
    {
        SlotGroup.Slot slot = GetFrame(font, id);
        if (slot == null)
        {
            return;
        }
        // Unlike DrawLabel, this pivots on the frame's middle and ignores its stored origin.
        slot.Region.DrawAt(x, y, 0f, scale, scale, slot.Width / 2f, slot.Height / 2f);
    }

    // A line from (x1, y1) to (x2, y2), thickness wide: the frame stretched along it
    public void DrawAligned(uint font, uint id, float x1, float y1, float x2, float y2, float thickness)
    {
        SlotGroup.Slot slot = GetFrame(font, id);
        // Zero-size frames are skipped, since the scales below divide by width and height.
        if (slot == null || slot.Width == 0f || slot.Height == 0f)
        {
            return;
        }
        float dx = x2 - x1;
        float dy = y2 - y1;
        float length = (float)Math.Sqrt(dx * dx + dy * dy);
        float angle = (float)(Math.Atan2(dy, dx) * 180.0 / Math.PI);
        // Example: from (0, 0) to (30, 40) gives length 50 and an angle of about 53.13 degrees.
        // The frame is stretched to 50 / width, and pivots on its left edge at half height, so the
        // line starts at (x1, y1).
        slot.Region.DrawAt(x1, y1, angle, length / slot.Width, thickness / slot.Height, 0f, slot.Height / 2f);
    }

    // The frame with its origin on (x, y)
    public void DrawLabel(uint font, uint id, float x, float y)
    {
        DrawLabel(font, id, x, y, 0f, 1f, 1f);
    }

    public void DrawLabel(uint font, uint id, float x, float y, float rotation, float scale)
    {
        DrawLabel(font, id, x, y, rotation, scale, scale);
    }

    public void DrawLabel(uint font, uint id, float x, float y, float rotation, float scaleX, float scaleY)
    {
        SlotGroup.Slot slot = GetFrame(font, id);
        if (slot == null)
        {
            return;
        }
        slot.Region.DrawAt(x, y, rotation, scaleX, scaleY, slot.CenterX, slot.CenterY);
    }

    public void ApplyEffect(SpriteBatch batch)
    {
        batch.DrawRuns();
    }

    private SlotGroup Prepare(uint font)
    {
        // Fills every lower id with an empty group too, so the list index always equals the sheet
        // id.
        while (groups.Count <= font)
        {
            groups.Add(new SlotGroup());
        }
        return groups[(int)font];
    }

    private SlotGroup.Slot GetFrame(uint font, uint id)
    {
        SlotGroup group = GetSlotGroup(font);
        if (group == null)
        {
            return null;
        }
        SlotGroup.Slot slot = group.GetSlotOrNull(id);
        // A slot without a texture counts as missing, so callers never draw or measure it.
        if (slot == null || slot.Texture == null)
        {
            return null;
        }
        return slot;
    }

    private SlotGroup.Slot CreateSlot(SlotGroup group, TextureBase texture, PixelCanvas canvas, uint x, uint y, uint width, uint height, float centerX, float centerY)
    {
        TextureBase region = Services.CreateTexture(group);
        // The region is cut from the texture and measured on the same rectangle of the canvas, so
        // the colour data matches what is drawn.
        region.SetRegion(texture, x, y, width, height);
        Rgb snapshot;
        float variance;
        Measure(canvas, x, y, width, height, out snapshot, out variance);
        return new SlotGroup.Slot(region, centerX, centerY, snapshot, variance);
    }

    // Average colour of the visible pixels of a rectangle, and the variance of their brightness
    private static void Measure(PixelCanvas canvas, uint left, uint top, uint width, uint height, out Rgb average, out float variance)
    {
        float red = 0f;
        float green = 0f;
        float blue = 0f;
        float weight = 0f;
        float sum = 0f;
        float sumSquares = 0f;
        uint count = 0u;
        // The rectangle is clipped to the canvas. A rectangle wholly outside gives count 0, which
        // yields black and a variance of 0 below.
        uint right = Math.Min(left + width, canvas.Width);
        uint bottom = Math.Min(top + height, canvas.Height);
        for (uint y = top; y < bottom; y++)
        {
            for (uint x = left; x < right; x++)
            {
                Rgba pixel = canvas.GetPixel(x, y);
                // Brightness is the mean of the three channels times alpha, so a transparent pixel
                // counts as brightness 0 but still adds to count.
                float brightness = (pixel.RedFraction + pixel.GreenFraction + pixel.BlueFraction) / 3f * pixel.AlphaFraction;
                sum += brightness;
                sumSquares += brightness * brightness;
                count++;
                // Only visible pixels take part in the colour average, each weighted by its alpha.
                if (pixel.Alpha != 0)
                {
                    weight += pixel.AlphaFraction;
                    red += pixel.RedFraction * pixel.AlphaFraction;
                    green += pixel.GreenFraction * pixel.AlphaFraction;
                    blue += pixel.BlueFraction * pixel.AlphaFraction;
                }
            }
        }
        if (weight > 0f)
        {
            average = new Rgb(red / weight, green / weight, blue / weight);
        }
        else
        {
            average = new Rgb((byte)0, (byte)0, (byte)0);
        }
        if (count == 0u)
        {
            variance = 0f;
            return;
        }
        float mean = sum / count;
        // Variance is the mean of the squares minus the square of the mean. For one opaque white
        // pixel and one transparent pixel: sum 1, squares 1, count 2, mean 0.5, variance 0.5 −
        // 0.25 = 0.25, while the average colour is pure white.
        variance = sumSquares / count - mean * mean;
    }
}
