/// <summary>
/// Widget that steps through the values of whatever enum it holds. Each activation moves
/// CurrentValue to the next declared value, wrapping from the last back to the first, and each
/// assignment reports the change to the parent container. Drawing shows the widget's own text, a
/// string-table entry, and then either the current value's label or another string-table entry when
/// no value is set.
/// </summary>
internal class EnumSelector : ScalableWidget
{
    private System.Enum currentValue;

    public EnumSelector(PanelLayout2 layout) : this(layout.AltHighlightStyle, TextTable.DefaultId)
    {
    }

    public EnumSelector(PanelLayout2 layout, uint id) : this(layout.AltHighlightStyle, id)
    {
    }

    public EnumSelector(PanelLayout2.HighlightSpec style) : this(style, TextTable.DefaultId)
    {
    }

    /// <summary>
    /// Reused on every draw: it is cleared to length zero and refilled, instead of building a new
    /// string each frame.
    /// </summary>
    private System.Text.StringBuilder display = new System.Text.StringBuilder();

    public EnumSelector(PanelLayout2.HighlightSpec style, uint id) : base(style, id)
    {
    }

    internal override void Activate()
    {
        base.Activate();
        // With no value assigned there is no enum type to cycle through, so activation only runs
        // the base behavior.
        if (this.currentValue == null)
        {
            return;
        }

        // Values are matched by name; for an enum with members A, B, C and current C, the match is
        // at index 2, the step goes to 3 and wraps to 0, giving A.
        System.Array values = System.Enum.GetValues(this.currentValue.GetType());
        for (int i = 0; i < values.Length; i++)
        {
            if (this.currentValue.ToString() == values.GetValue(i).ToString())
            {
                i++;
                if (i >= values.Length)
                {
                    i = 0;
                }

                this.CurrentValue = (System.Enum)values.GetValue(i);
            }
        }
    }

    public override void Draw(WidgetContainer container, ISpriteBatch batch, float x, float y, float hover)
    {
        Rgba drawColor = this.Color;
        if (hover > 0f)
        {
            drawColor = drawColor.LerpPercent(this.Overlay, hover);
        }

        if (!this.IsEnabled)
        {
            drawColor = this.ToDisabledColor(drawColor);
        }

        this.display.Length = 0;
        this.display.Append(this.Text);
        this.display.Append(StringTable.Get(3699));
        if (this.currentValue == null)
        {
            this.display.Append(StringTable.Get(3708));
        }
        else
        {
            this.display.Append(this.CurrentLabel);
        }

        batch.DrawWrappedText(this.TextId, this.ScaledWidth(hover), x, y, this.Width, this.Height, this.display, this.Alignment, this.Font, drawColor.ScaleAlphaPercent(container.TransitionPercent), false, new float?(this.Spacing));
    }

    protected System.Text.StringBuilder CurrentLabel
    {
        get
        {
            return GameEngine.Instance.Texts.BuildLabel(IdAttribute.GetId(this.currentValue));
        }
    }

    public System.Enum CurrentValue
    {
        get { return this.currentValue; }
        set
        {
            this.currentValue = value;
            if (this.Parent != null)
            {
                this.Parent.OnValueChanged(this);
            }
        }
    }
}
