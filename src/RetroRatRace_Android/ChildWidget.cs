/// <summary>
/// Base class for the widgets a WidgetContainer lays out, draws and sends input to. It keeps the
/// widget's offset and size taken from ElementBounds, its enabled and visible flags, and a
/// highlight percent that the container nudges each frame through AdjustHighlight. Gaining focus
/// only sets a pending flag. The next LateUpdate consumes that flag once and runs the focus effect
/// at the parent's transition percent. Subclasses supply updating, drawing and hit testing. The
/// input hooks do nothing by default, except Activate, which raises Pressed.
/// </summary>
public abstract class ChildWidget
{
    private WidgetContainer parent;
    private bool isEnabled;
    private bool isVisible;
    private float width;
    private float height;
    private float offsetX;
    private float offsetY;
    /// <summary>
    /// Highlight percent, kept within 0..100 by AdjustHighlight.
    /// </summary>
    private float highlight;
    /// <summary>
    /// Set by OnFocusReceived and cleared by LateUpdate or ResetHighlight, so the focus effect runs
    /// at most once per focus gain.
    /// </summary>
    private bool focusPending;
    private ChildWidget.FocusEffect focusEffect;
    private ChildWidget.ElementPainter painter;

    public delegate void WidgetHandler(ChildWidget widget);

    public delegate void FocusEffect(float x, float y, float alpha, ChildWidget widget);

    public delegate void ElementPainter(ISpriteBatch batch, float x, float y, float alpha, ChildWidget widget);

    public event ChildWidget.WidgetHandler Pressed;

    public event ChildWidget.WidgetHandler NavigateUp;

    public event ChildWidget.WidgetHandler NavigateDown;

    public ChildWidget(PanelLayout2.ElementBounds bounds)
    {
        this.parent = null;
        this.isEnabled = true;
        this.isVisible = true;
        this.offsetX = bounds.X;
        this.offsetY = bounds.Y;
        this.width = bounds.Width;
        this.height = bounds.Height;
        this.highlight = 0f;
        this.focusPending = false;
        this.focusEffect = bounds.FocusEffect;
        this.painter = bounds.HighlightPainter;
    }

    public abstract void Update(WidgetContainer container, float x, float y, bool active);

    public abstract void Draw(WidgetContainer container, ISpriteBatch batch, float x, float y, float highlight);

    public abstract bool IsInteractive { get; }

    public abstract bool HitTest(WidgetContainer container, float x, float y, float pointerX, float pointerY);

    public virtual bool IsTextInput
    {
        get { return false; }
    }

    public WidgetContainer Parent
    {
        get { return this.parent; }
    }

    public bool IsEnabled
    {
        // A hidden widget reads as disabled, but the setter stores only the enabled flag, so
        // showing it again restores the earlier enabled state.
        get { return this.isEnabled && this.isVisible; }
        set { this.isEnabled = value; }
    }

    public bool IsVisible
    {
        get { return this.isVisible; }
        set { this.isVisible = value; }
    }

    public float Width
    {
        get { return this.width; }
        set { this.width = value; }
    }

    public float Height
    {
        get { return this.height; }
        set { this.height = value; }
    }

    public float OffsetX
    {
        get { return this.offsetX; }
        set { this.offsetX = value; }
    }

    public float OffsetY
    {
        get { return this.offsetY; }
        set { this.offsetY = value; }
    }

    public void SetPosition(float x, float y)
    {
        this.offsetX = x;
        this.offsetY = y;
    }

    public bool HasFocus
    {
        // False while the widget has no parent; otherwise the container decides.
        get { return this.parent != null && this.parent.IsFocused(this); }
    }

    public float HighlightPercent
    {
        get { return this.highlight; }
    }

    public Rgba ToDisabledColor(Rgba color)
    {
        // Keeps the colour but at 35% of its alpha.
        return color.ScaleAlpha(0.35f);
    }

    internal void SetParent(WidgetContainer container)
    {
        this.parent = container;
    }

    internal void AdjustHighlight(float step)
    {
        this.highlight += step;
        if (this.highlight < 0f)
        {
            this.highlight = 0f;
        }

        if (this.highlight > 100f)
        {
            this.highlight = 100f;
        }
    }

    internal void ResetHighlight()
    {
        // Also drops a pending focus effect, so a reset widget does not play a stale one.
        this.highlight = 0f;
        this.focusPending = false;
    }

    internal virtual void OnFocusReceived(WidgetContainer container, ChildWidget previous)
    {
        this.focusPending = true;
    }

    internal void Navigate(ChildWidget next, bool up)
    {
        if (next == this)
        {
            return;
        }

        // A widget of the same type that lies further in the requested direction (by OffsetY)
        // means no event fires. For example, moving up from OffsetY 100 to a same-type widget at
        // 60 raises nothing. A null target, another type, or one not beyond this widget raises
        // NavigateUp or NavigateDown.
        if (next != null && next.GetType() == this.GetType() && (up ? next.OffsetY < this.OffsetY : next.OffsetY > this.OffsetY))
        {
            return;
        }

        ChildWidget.WidgetHandler handler = up ? this.NavigateUp : this.NavigateDown;
        if (handler != null)
        {
            handler(this);
        }
    }

    internal void LateUpdate(float x, float y)
    {
        if (!this.focusPending)
        {
            return;
        }

        this.focusPending = false;
        if (this.focusEffect != null && this.isVisible && this.parent != null)
        {
            this.focusEffect(x, y, this.parent.TransitionPercent, this);
        }
    }

    internal void DrawOverlay(ISpriteBatch batch, float x, float y, float highlight)
    {
        if (this.painter == null || this.parent == null)
        {
            return;
        }

        // The overlay alpha is the highlight scaled by the parent's transition percent: highlight
        // 80 at transition 50 gives 40.
        this.painter(batch, x, y, highlight * this.parent.TransitionPercent / 100f, this);
    }

    internal virtual void Activate()
    {
        if (this.Pressed != null)
        {
            this.Pressed(this);
        }
    }

    internal virtual void Decrement()
    {
    }

    internal virtual void Increment()
    {
    }

    internal virtual void TypeChar(char c)
    {
    }

    internal virtual void Backspace()
    {
    }
}
