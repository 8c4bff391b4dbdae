using System;
using System.Collections.Generic;

// One sprite sheet or font: its frames (slots), the textures they are cut from and its font metrics
internal class SlotGroup
{
    private List<Slot> slots = new List<Slot>();
    private List<TextureBase> textures = new List<TextureBase>();
    private FontMetrics metrics;

    public uint Count
    {
        get { return (uint)slots.Count; }
    }

    public Slot this[uint index]
    {
        get { return slots[(int)index]; }
    }

    // 0 for a sheet that is not a font
    public uint Points
    {
        get { return metrics == null ? 0u : metrics.BaseSize; }
    }

    public FontMetrics Metrics
    {
        get { return metrics; }
        set { metrics = value; }
    }

    public bool IsLoaded
    {
        get { return slots.Count != 0 || metrics != null; }
    }

    public void SetSlot(uint index, Slot slot)
    {
        while (slots.Count <= index)
        {
            slots.Add(null);
        }
        slots[(int)index] = slot;
    }

    public Slot GetSlotOrNull(uint index)
    {
        if (index >= slots.Count)
        {
            return null;
        }
        return slots[(int)index];
    }

    public void AddTexture(TextureBase texture)
    {
        textures.Add(texture);
    }

    // Frames cut with VisitCell are their own source until the sheet's texture comes
    public void AttachPending(TextureBase texture)
    {
        foreach (Slot slot in slots)
        {
            if (slot != null && slot.Region.Source == slot.Region)
            {
                slot.Region.SetRegion(texture, slot.X, slot.Y, slot.Width, slot.Height);
            }
        }
    }

    public void Clear()
    {
        foreach (TextureBase texture in textures)
        {
            texture.Unload();
            texture.Dispose();
        }
        foreach (Slot slot in slots)
        {
            if (slot != null)
            {
                slot.Region.Dispose();
            }
        }
        textures.Clear();
        slots.Clear();
        metrics = null;
    }

    // One frame: a rectangle of a texture with its origin
    public class Slot
    {
        private TextureBase region;
        private float centerX;
        private float centerY;
        private Rgb snapshot;
        private float variance;

        public Slot(TextureBase region, float centerX, float centerY, Rgb snapshot, float variance)
        {
            this.region = region;
            this.centerX = centerX;
            this.centerY = centerY;
            this.snapshot = snapshot;
            this.variance = variance;
        }

        public TextureBase Region
        {
            get { return region; }
        }

        // Null until the sheet's texture is loaded
        public TextureBase Texture
        {
            get { return region.Source == region && !region.IsLoaded ? null : region.Source; }
        }

        public float X
        {
            get { return region.RegionX; }
        }

        public float Y
        {
            get { return region.RegionY; }
        }

        public float Width
        {
            get { return region.ActualWidth; }
        }

        public float Height
        {
            get { return region.ActualHeight; }
        }

        // The origin, in pixels from the frame's top left
        public float CenterX
        {
            get { return centerX; }
        }

        public float CenterY
        {
            get { return centerY; }
        }

        // Width of the texture in pixels (turns OffsetX into pixels)
        public float ScaleX
        {
            get { return region.TextureWidth; }
        }

        public float ScaleY
        {
            get { return region.TextureHeight; }
        }

        public float U0
        {
            get { return ScaleX == 0f ? 0f : X / ScaleX; }
        }

        public float V0
        {
            get { return ScaleY == 0f ? 0f : Y / ScaleY; }
        }

        public float U1
        {
            get { return ScaleX == 0f ? 0f : (X + Width) / ScaleX; }
        }

        public float V1
        {
            get { return ScaleY == 0f ? 0f : (Y + Height) / ScaleY; }
        }

        // Distance from another frame of the texture, in texture widths
        public float OffsetX(Slot reference)
        {
            return U0 - reference.U0;
        }

        public float OffsetY(Slot reference)
        {
            return V0 - reference.V0;
        }

        // Average colour of the frame's visible pixels
        public Rgb Snapshot
        {
            get { return snapshot; }
        }

        // Variance of the frame's pixel brightness
        public float Variance
        {
            get { return variance; }
        }
    }
}
