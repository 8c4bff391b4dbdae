/*
 * Adds a width and height box to a positioned part. The size is loaded from and saved to the
 * settings store, and editor changes are validated and reported to the world together with a
 * snapshot taken before the change. The same box drives culling, circle and segment hit tests,
 * point containment, the selection outline and fitted text.
 */
using System.Text;

internal abstract class SizedEntity : PositionedPart
{

    /// <summary>
    /// Scales both sizes after the base update. For example, scale 2 turns width 10 into 20. The
    /// fields are written directly, so the positive-size check in the setters does not apply here.
    /// </summary>
    public override void Update(float scale)
    {
        base.Update(scale);
        width *= scale;
        height *= scale;
    }

    private float width;

    private float height;

    /// <summary>
    /// Main Constructor
    /// </summary>
    public SizedEntity(Level world, float x, float y, float width, float height) : base(world, x, y)
    {
        this.width = width;
        this.height = height;
    }

    protected const string WidthKey = "width";

    protected const string HeightKey = "height";

    //Loading Constructor
    public SizedEntity(Level world, ISettingsReader info) : base(world, info)
    {
        // Missing keys load as 0. The setters' positive check is not run here.
        width = info.ReadFloat(StringTable.Get(8865), 0);
        height = info.ReadFloat(StringTable.Get(8879), 0);
    }

    public override void SaveState(ISettingsWriter context)
    {
        base.SaveState(context);
        context.WriteFloat(StringTable.Get(8865), width);
        context.WriteFloat(StringTable.Get(8879), height);
    }

    [Editor(163)]
    public float Width
    {
        get
        {
            return width;
        }
        set
        {
            // Sizes must be positive. Zero or negative values throw and leave the width unchanged.
            if (value <= 0)
            {
                throw new EntityDefinitionException(StringTable.Get(8916));
            }
            if ((width != value))
            {
                // The snapshot must be taken before assigning, so that previous holds the old size
                // for the change report. Setting the same value creates no snapshot and no report.
                SizedEntity previous = (SizedEntity)Snapshot();
                width = value;
                World.OnPropertyChanged(this, previous);
            }
        }
    }

    [Editor(164)]
    public float Height
    {
        get
        {
            return height;
        }
        set
        {
            if (value <= 0)
            {
                throw new EntityDefinitionException(StringTable.Get(8896));
            }
            if ((height != value))
            {
                SizedEntity previous = (SizedEntity)Snapshot();
                height = value;
                World.OnPropertyChanged(this, previous);
            }
        }
    }

    public override bool IntersectsRect(IBounds viewPort, float marginX, float marginY)
    {
        // The margins shift the box's origin only. Width and height are passed through unchanged,
        // along with the fixed view margin.
        return viewPort.OverlapsWithMargin(this.PositionX - marginX, this.PositionY - marginY, this.Width, this.Height, FixedValues.ViewMargin);
    }

    public override bool IntersectsCircle(Vector center, float radius)
    {
        return Collision.CircleRect(center, radius, new Vector(this.PositionX, this.PositionY), new Vector(this.Width, this.Height));
    }

    public override bool IntersectsSegment(Vector start, Vector end)
    {
        return Collision.RectSegment(new Vector(this.PositionX, this.PositionY), new Vector(this.Width, this.Height), start, end);
    }

    public bool ContainsPoint(Vector p, float margin)
    {
        // Inclusive on every edge, with the margin added on all sides. For example, position (10,
        // 10), size 5 by 5 and margin 1 accept X from 9 to 16.
        return p.X >= this.PositionX - margin && p.X <= this.PositionX + this.Width + margin && p.Y >= this.PositionY - margin && p.Y <= this.PositionY + this.Height + margin;
    }

    public override void DrawOutline(IRenderContext renderContext, ISpriteBatch spriteBatch)
    {
        if (!this.Selected)
        {
            return;
        }
        // Each DrawBox call gets two corners on one line, so the four calls trace the top, bottom,
        // left and right edges. Nothing is drawn unless the entity is selected.
        renderContext.DrawBox(spriteBatch, this.PositionX, this.PositionY, this.PositionX + this.Width, this.PositionY, true);
        renderContext.DrawBox(spriteBatch, this.PositionX, this.PositionY + this.Height, this.PositionX + this.Width, this.PositionY + this.Height, true);
        renderContext.DrawBox(spriteBatch, this.PositionX, this.PositionY, this.PositionX, this.PositionY + this.Height, true);
        renderContext.DrawBox(spriteBatch, this.PositionX + this.Width, this.PositionY, this.PositionX + this.Width, this.PositionY + this.Height, true);
    }

    public void DrawText(IRenderContext renderContext, ISpriteBatch spriteBatch, StringBuilder text, Rgba color)
    {
        float minWorldX = this.PositionX;
        float minWorldY = this.PositionY;
        float maxWorldX = this.PositionX + this.Width;
        float maxWorldY = this.PositionY + this.Height;
        // Both corners are projected into screen space, and the text size is half the smaller
        // screen dimension. For example, a 100 by 40 box gives size 20.
        renderContext.Project(ref minWorldX, ref minWorldY);
        renderContext.Project(ref maxWorldX, ref maxWorldY);
        float screenWidth = maxWorldX - minWorldX;
        float screenHeight = maxWorldY - minWorldY;
        float size;
        if (screenWidth < screenHeight)
        {
            size = screenWidth * .5f;
        }
        else
        {
            size = screenHeight * .5f;
        }
        spriteBatch.DrawWrappedText(2, size, minWorldX, minWorldY, screenWidth, screenHeight, text, (SpriteFlags)5, (Alignment)0, color, false, null);
    }
}
