/*
 * Keeps one drawable texture that is either loaded from pixels (its own source) or a region that
 * borrows another texture's pixels through its source. Load hands the pixels to the subclass,
 * makes the object its own source and sets the region to the whole canvas. The two-texture
 * SetRegion points the object at another texture and picks a sub-rectangle of it. Sizes are always
 * read from the source, so the UV helpers turn the region's pixel rectangle into fractions of the
 * full texture.
 */
using System;

// A texture, or a region of one (a sprite frame), that can draw itself
internal abstract class TextureBase : IDisposable
{
    private TextureBase source;
    private uint textureWidth;
    private uint textureHeight;
    private float regionX;
    private float regionY;
    private float regionWidth;
    private float regionHeight;

    protected TextureBase(SlotGroup group)
    {
        // A new object is its own source with a zero size until Load sets one.
        this.source = this;
    }

    public TextureBase Source
    {
        get { return source; }
    }

    public uint TextureWidth
    {
        // For a region this is the whole source texture's width, not the region's width, which
        // ActualWidth gives.
        get { return source.textureWidth; }
    }

    public uint TextureHeight
    {
        get { return source.textureHeight; }
    }

    public float RegionX
    {
        get { return regionX; }
    }

    public float RegionY
    {
        get { return regionY; }
    }

    // Width of the region drawn, in pixels
    public float ActualWidth
    {
        get { return regionWidth; }
    }

    // Height of the region drawn, in pixels
    public float ActualHeight
    {
        get { return regionHeight; }
    }

    public void Load(PixelCanvas canvas, bool repeat, bool nearest)
    {
        // Resetting source after the upload turns an object that was a region back into a texture
        // of its own.
        UploadPixels(canvas, repeat, nearest);
        source = this;
        textureWidth = canvas.Width;
        textureHeight = canvas.Height;
        // After Load the region spans the whole canvas, so ActualWidth equals the canvas width and
        // the UVs span 0 to 1.
        SetRegion(0f, 0f, canvas.Width, canvas.Height);
    }

    public void SetRegion(TextureBase texture, float x, float y, float width, float height)
    {
        // No pixels are copied: the region draws from the other texture, and its size comes from
        // that texture.
        source = texture;
        SetRegion(x, y, width, height);
    }

    private void SetRegion(float x, float y, float width, float height)
    {
        regionX = x;
        regionY = y;
        regionWidth = width;
        regionHeight = height;
    }

    public void Unload()
    {
        ReleaseTexture();
    }

    // Angle in degrees; pivot in pixels of the region
    public void DrawAt(float x, float y, float angle, float xscale, float yscale, float pivotx, float pivoty)
    {
        // The source is passed on, so a region draws with the shared texture's pixels.
        DrawTransformed(source, x, y, angle, xscale, yscale, pivotx, pivoty);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
    }

    protected abstract void UploadPixels(PixelCanvas canvas, bool repeat, bool nearest);

    protected abstract void ReleaseTexture();

    public abstract bool IsLoaded { get; }

    public abstract void Draw(IMeshSource mesh);

    protected abstract void DrawRegion(TextureBase texture, float x, float y, float width, float height);

    protected abstract void DrawTransformed(TextureBase texture, float x, float y, float angle, float xscale, float yscale, float pivotx, float pivoty);

    // Texture coordinates of this region within the given texture (v grows down the image).

    protected float UVLeft(TextureBase texture)
    {
        // Example: regionX 32 on a 128-pixel-wide texture gives 0.25, and with regionWidth 16
        // UVRight gives 48 / 128 = 0.375.
        return regionX / texture.TextureWidth;
    }

    protected float UVRight(TextureBase texture)
    {
        return (regionX + regionWidth) / texture.TextureWidth;
    }

    protected float UVBottom(TextureBase texture)
    {
        return regionY / texture.TextureHeight;
    }

    protected float UVTop(TextureBase texture)
    {
        return (regionY + regionHeight) / texture.TextureHeight;
    }
}
