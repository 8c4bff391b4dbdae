/// <summary>
/// Horizontal slider whose value is a percentage from 0 to 100, snapped to a multiple of Step. Each
/// active frame, Update lets the pointer set the value and lets held left or right inputs nudge it
/// at a rate set by RepeatRate; Increment and Decrement move it one Step. Every change goes through
/// the Percent setter, which rounds, clamps and notifies the parent only when the value changes.
/// Drawing uses a caller-supplied RenderDelegate or DrawDefault.
/// </summary>
public class Slider : ChildWidget
{
    private Slider.RenderDelegate renderer;
    private Alignment font;
    private Rgba backColor;
    private Rgba thumbColor;
    private float thumbSize;
    private float trackPadding;
    private float step;
    private float repeatRate;
    private float percent;
    private float decreaseHeld;
    private float increaseHeld;
    private bool dragging;

    public Slider(PanelLayout2 layout) : this(layout.SliderStyle)
    {
    }

    public Slider(PanelLayout2.SliderSpec style) : base(style)
    {
        this.renderer = style.Renderer;
        this.font = style.Font;
        this.backColor = style.BackColor;
        this.thumbColor = style.ThumbColor;
        this.thumbSize = style.ThumbSize;
        this.trackPadding = style.TrackPadding;
        this.step = style.Step;
        this.repeatRate = style.RepeatRate;
        this.percent = 0f;
        this.decreaseHeld = 0f;
        this.increaseHeld = 0f;
        this.dragging = false;
    }

    public bool IsDragging
    {
        get { return this.dragging; }
    }

    public Alignment Font
    {
        get { return this.font; }
        set { this.font = value; }
    }

    public Rgba BackColor
    {
        get { return this.backColor; }
        set { this.backColor = value; }
    }

    public Rgba ThumbColor
    {
        get { return this.thumbColor; }
        set { this.thumbColor = value; }
    }

    public float ThumbSize
    {
        get { return this.thumbSize; }
        set { this.thumbSize = value; }
    }

    public float TrackPadding
    {
        get { return this.trackPadding; }
        set { this.trackPadding = value; }
    }

    public float Step
    {
        get { return this.step; }
        set
        {
            // Zero or negative steps are ignored, which keeps the divisions in Percent and
            // RepeatFrames away from zero through this setter.
            if (value <= 0f)
            {
                return;
            }

            this.step = value;
        }
    }

    public float RepeatRate
    {
        get { return this.repeatRate; }
        set { this.repeatRate = value; }
    }

    public float Percent
    {
        get { return this.percent; }
        set
        {
            float previous = this.percent;
            // Rounds to the nearest multiple of Step: with Step 5, 12.4 becomes floor(14.9 / 5) *
            // 5 = 10 and 12.5 becomes 15; clamping happens after rounding, and assigning the same
            // value again raises no OnValueChanged.
            value = (float)System.Math.Floor((value + this.Step * 0.5f) / this.Step) * this.Step;
            if (value < 0f)
            {
                value = 0f;
            }

            if (value > 100f)
            {
                value = 100f;
            }

            this.percent = value;
            if (value != previous && this.Parent != null)
            {
                this.Parent.OnValueChanged(this);
            }
        }
    }

    /// <summary>
    /// Maps value from minimum..maximum onto 0..100: value 15 in 10..30 gives 25 percent; an empty
    /// range yields 0.
    /// </summary>
    public void SetPercentFromValue(float value, float minimum, float maximum)
    {
        float range = maximum - minimum;
        if (range == 0f)
        {
            this.Percent = 0f;
            return;
        }

        this.Percent = (value - minimum) / range * 100f;
    }

    /// <summary>
    /// Inverse of SetPercentFromValue: 25 percent of 10..30 gives 15, using the already snapped
    /// percent.
    /// </summary>
    public float Interpolate(float minimum, float maximum)
    {
        return minimum + this.Percent / 100f * (maximum - minimum);
    }

    public override void Update(WidgetContainer container, float x, float y, bool active)
    {
        // An inactive slider drops any drag in progress and ignores input.
        if (!active)
        {
            this.dragging = false;
            return;
        }

        // A zero width leaves no track to map the pointer onto, so the whole frame is skipped.
        if (this.Parent == null || this.Width == 0f)
        {
            return;
        }

        this.TrackPointer(container, x, y);

        IPlayerStats input = GameEngine.Instance.GameSurface;
        if (input.IsButtonDown(ButtonCode.ArrowLeft) || input.IsButtonDown(ButtonCode.ThumbstickLeft) || input.IsButtonDown(ButtonCode.DPadLeft))
        {
            // One count per frame; when it reaches RepeatFrames the value moves one Step and the
            // remainder is kept, so at most one Step per frame. With RepeatFrames 1.2 the value
            // changes on five of every six frames held.
            this.decreaseHeld++;
            if (this.decreaseHeld >= this.RepeatFrames())
            {
                this.Percent -= this.Step;
                this.decreaseHeld -= this.RepeatFrames();
            }
        }
        else
        {
            this.decreaseHeld = 0f;
        }

        if (input.IsButtonDown(ButtonCode.ArrowRight) || input.IsButtonDown(ButtonCode.ThumbstickRight) || input.IsButtonDown(ButtonCode.DPadRight))
        {
            this.increaseHeld++;
            if (this.increaseHeld >= this.RepeatFrames())
            {
                this.Percent += this.Step;
                this.increaseHeld -= this.RepeatFrames();
            }
        }
        else
        {
            this.increaseHeld = 0f;
        }
    }

    public override void Draw(WidgetContainer container, ISpriteBatch batch, float x, float y, float hover)
    {
        Slider.RenderDelegate render;
        if (this.renderer == null)
        {
            render = new Slider.RenderDelegate(DrawDefault);
        }
        else
        {
            render = this.renderer;
        }

        render(batch, x, y, container.TransitionPercent, hover, this);
    }

    /// <summary>
    /// Draws a border of four strips ThumbSize thick (top, left, right, bottom) and a fill inset by
    /// ThumbSize plus TrackPadding whose width is the inner width times Percent / 100. Example:
    /// width 200, ThumbSize 1 and TrackPadding 2 give an inset of 3 and a full fill of 194, so 50
    /// percent fills 97.
    /// </summary>
    public static void DrawDefault(ISpriteBatch batch, float x, float y, float alpha, float hover, Slider slider)
    {
        Rgba color = slider.BackColor;
        if (hover > 0f)
        {
            color = color.LerpPercent(slider.ThumbColor, hover);
        }

        if (!slider.IsEnabled)
        {
            color = slider.ToDisabledColor(color);
        }

        batch.DrawGrid(x, y, slider.Width, slider.ThumbSize, slider.Font, color.ScaleAlphaPercent(alpha));
        batch.DrawGrid(x, y, slider.ThumbSize, slider.Height, slider.Font, color.ScaleAlphaPercent(alpha));
        batch.DrawGrid(x + slider.Width - slider.ThumbSize, y, slider.ThumbSize, slider.Height, slider.Font, color.ScaleAlphaPercent(alpha));
        batch.DrawGrid(x, y + slider.Height - slider.ThumbSize, slider.Width, slider.ThumbSize, slider.Font, color.ScaleAlphaPercent(alpha));

        float inset = slider.ThumbSize + slider.TrackPadding;
        batch.DrawGrid(x + inset, y + inset, (slider.Width - inset * 2f) * slider.Percent / 100f, slider.Height - inset * 2f, slider.Font, color.ScaleAlphaPercent(alpha));
    }

    public override bool IsInteractive
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Inclusive rectangle test over the slider bounds; a disabled slider never hits.
    /// </summary>
    public override bool HitTest(WidgetContainer container, float x, float y, float pointerX, float pointerY)
    {
        if (!this.IsEnabled)
        {
            return false;
        }

        if (pointerX < x)
        {
            return false;
        }

        if (pointerX > x + this.Width)
        {
            return false;
        }

        if (pointerY < y)
        {
            return false;
        }

        if (pointerY > y + this.Height)
        {
            return false;
        }

        return true;
    }

    internal override void Decrement()
    {
        base.Decrement();
        this.Percent -= this.Step;
    }

    internal override void Increment()
    {
        base.Increment();
        this.Percent += this.Step;
    }

    private void TrackPointer(WidgetContainer container, float x, float y)
    {
        IPlayerStats input = GameEngine.Instance.GameSurface;
        // Tracking is on while the IsUnlocked(0u) check passes or the pointer button is down,
        // otherwise dragging ends; the position then comes from GetBestTime(0u) in the first case
        // and PointerX in the second.
        if (!input.IsUnlocked(0u) && !input.IsButtonDown(ButtonCode.Pointer))
        {
            this.dragging = false;
            return;
        }

        this.dragging = true;

        float position;
        if (input.IsUnlocked(0u))
        {
            position = input.GetBestTime(0u);
        }
        else
        {
            position = input.PointerX;
        }

        // Example: x 100, width 200, ThumbSize 1 and TrackPadding 2 give a track of 194; position
        // 197 gives offset 94, about 48.45 percent, snapped with Step 1 to 48. Percent clamps
        // positions outside the track.
        float offset = position - x - this.ThumbSize - this.TrackPadding;
        float track = this.Width - this.ThumbSize * 2f - this.TrackPadding * 2f;
        this.Percent = offset / track * 100f;
    }

    /// <summary>
    /// Frames per Step while a key is held, repeatRate * 60 * step / 100, so a full sweep of 100 /
    /// step steps takes repeatRate * 60 frames; a zero step, reachable only through the spec, falls
    /// back to 1.
    /// </summary>
    private float RepeatFrames()
    {
        if (this.step == 0f)
        {
            return 1f;
        }

        return this.repeatRate * 60f / (100f / this.step);
    }

    public delegate void RenderDelegate(ISpriteBatch batch, float x, float y, float alpha, float hover, Slider slider);
}
