/// <summary>
/// Scalable button sized from the layout's scroll bar style, with its text id defaulting to
/// TextTable.DefaultId; it reports itself as non-interactive through IsInteractive.
/// </summary>
internal class ArrowButton : ScalableWidget
{
    public ArrowButton(PanelLayout2 layout) : this(layout.ScrollBarStyle, TextTable.DefaultId)
    {
    }

    public ArrowButton(PanelLayout2 layout, uint id) : this(layout.ScrollBarStyle, id)
    {
    }

    public ArrowButton(PanelLayout2.ScrollBarSpec style) : this(style, TextTable.DefaultId)
    {
    }

    public ArrowButton(PanelLayout2.ScrollBarSpec style, uint id) : base(style, id)
    {
    }

    public override bool IsInteractive
    {
        get { return false; }
    }
}
