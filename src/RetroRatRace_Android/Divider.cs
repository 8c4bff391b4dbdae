/// <summary>
/// Spacer that only takes up layout space: it never updates or draws, and hit tests always fail.
/// </summary>
internal class Divider : ChildWidget
{
    public Divider(PanelLayout2 layout) : this(layout.DividerStyle)
    {
    }

    public Divider(PanelLayout2.DividerSpec style) : base(style)
    {
    }

    public Divider(PanelLayout2 layout, float factor) : this(layout.DividerStyle, factor)
    {
    }

    /// <summary>
    /// Only Height is overridden here: a style height of 20 with factor 0.5 gives a divider 10
    /// high.
    /// </summary>
    public Divider(PanelLayout2.DividerSpec style, float factor) : base(style)
    {
        this.Height = style.Height * factor;
    }

    public override void Update(WidgetContainer container, float x, float y, bool active)
    {
    }

    public override void Draw(WidgetContainer container, ISpriteBatch batch, float x, float y, float hover)
    {
    }

    public override bool IsInteractive
    {
        get { return false; }
    }

    public override bool HitTest(WidgetContainer container, float x, float y, float pointerX, float pointerY)
    {
        return false;
    }
}
