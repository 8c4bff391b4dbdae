/// <summary>
/// Non-interactive text label that keeps its string in a reusable builder and draws it wrapped
/// within its bounds. Text comes either from label ids resolved through the engine's text table or
/// from raw strings and numbers appended directly; CurrentId records which id produced the text and
/// is reset to TextTable.DefaultId whenever raw text replaces it. Text id, size, spacing,
/// alignment, font and color are copied from the spec at construction and can be changed later
/// through Configure or the properties.
/// </summary>
public class LabelElement : ChildWidget
{
    private uint textId;

    private float size;

    private float spacing;

    private SpriteFlags alignment;

    /// <summary>
    /// Id of the label that produced the current text; it is separate from textId, which is what
    /// the draw and measure calls receive.
    /// </summary>
    private uint currentId;

    private System.Text.StringBuilder text;

    private Alignment font;

    private Rgba color;

    public LabelElement(PanelLayout2 layout) : this(layout.LabelStyle, TextTable.DefaultId)
    {
    }

    public LabelElement(PanelLayout2 layout, uint id) : this(layout.LabelStyle, id)
    {
    }

    public LabelElement(PanelLayout2.LabelSpec style) : this(style, TextTable.DefaultId)
    {
    }

    public LabelElement(PanelLayout2.LabelSpec style, uint id) : base(style)
    {
        this.textId = style.TextId;
        this.size = style.Size;
        this.spacing = style.Spacing;
        this.alignment = style.Alignment;
        this.currentId = TextTable.DefaultId;
        // Must exist before SetTextId below, which clears and writes into it; with the default id
        // the label starts with whatever BuildLabel returns for TextTable.DefaultId.
        this.text = new System.Text.StringBuilder();
        this.SetTextId(id);
        this.font = style.Font;
        // The spec's BackColor becomes the color the text is drawn in.
        this.color = style.BackColor;
    }

    /// <summary>
    /// Changes only the drawing parameters; font, color and the current text stay as they are.
    /// </summary>
    public void Configure(uint textId, float size, SpriteFlags alignment = SpriteFlags.Default, float spacing = 0f)
    {
        this.textId = textId;
        this.size = size;
        this.alignment = alignment;
        this.spacing = spacing;
    }

    public uint TextId
    {
        get { return this.textId; }
        set { this.textId = value; }
    }

    public float Size
    {
        get { return this.size; }
        set { this.size = value; }
    }

    public float Spacing
    {
        get { return this.spacing; }
        set { this.spacing = value; }
    }

    public SpriteFlags Alignment
    {
        get { return this.alignment; }
        set { this.alignment = value; }
    }

    public void ClearText()
    {
        this.currentId = TextTable.DefaultId;
        this.text.Length = 0;
    }

    public void SetTextId(uint id)
    {
        this.currentId = id;
        this.text.Length = 0;
        this.text.Append(GameEngine.Instance.Texts.BuildLabel(id));
    }

    public void SetText(string text)
    {
        this.currentId = TextTable.DefaultId;
        this.text.Length = 0;
        this.text.Append(text);
    }

    public void SetText(System.Text.StringBuilder text)
    {
        this.currentId = TextTable.DefaultId;
        this.text.Length = 0;
        this.text.Append(text);
    }

    public Alignment Font
    {
        get { return this.font; }
        set { this.font = value; }
    }

    public Rgba Color
    {
        get { return this.color; }
        set { this.color = value; }
    }

    /// <summary>
    /// Only an id appended to an empty buffer becomes CurrentId, so a label built from several ids
    /// reports the first of them.
    /// </summary>
    public void AppendTextId(uint id)
    {
        if (this.text.Length == 0)
        {
            this.currentId = id;
        }

        this.text.Append(GameEngine.Instance.Texts.BuildLabel(id));
    }

    /// <summary>
    /// Raw appends leave CurrentId unchanged.
    /// </summary>
    public void AppendText(string text)
    {
        this.text.Append(text);
    }

    public void AppendInt(int value)
    {
        this.text.Append(value);
    }

    public void AppendUInt(uint value)
    {
        this.text.Append(value);
    }

    public void AppendFloat(float value)
    {
        this.text.Append(value);
    }

    public System.Text.StringBuilder Text
    {
        get { return this.text; }
    }

    public uint CurrentId
    {
        get { return this.currentId; }
    }

    public override void Update(WidgetContainer container, float x, float y, bool active)
    {
    }

    /// <summary>
    /// There is no hover blending here; only the disabled tint and the container's transition fade
    /// change the color.
    /// </summary>
    public override void Draw(WidgetContainer container, ISpriteBatch batch, float x, float y, float hover)
    {
        Rgba drawColor = this.Color;
        if (!this.IsEnabled)
        {
            drawColor = this.ToDisabledColor(drawColor);
        }

        batch.DrawWrappedText(
            this.textId,
            this.size,
            x, y, this.Width, this.Height,
            this.Text,
            this.alignment,
            this.Font,
            drawColor.ScaleAlphaPercent(container.TransitionPercent), false, new float?(this.Spacing));
    }

    /// <summary>
    /// Measures at the unscaled Size with the same text id and spacing that Draw uses.
    /// </summary>
    public float TextWidth
    {
        get
        {
            return GameEngine.Instance.GameInterface.MeasureWrapped(this.textId, this.size, this.Text, new float?(this.Spacing));
        }
    }

    public override bool IsInteractive
    {
        get
        {
            return false;
        }
    }

    public override bool HitTest(WidgetContainer container, float x, float y, float pointerX, float pointerY)
    {
        return false;
    }
}
