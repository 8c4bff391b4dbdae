/*
 * Single-line text entry that keeps its text in a builder limited by MaxLength and filtered by
 * AllowedChars. Text arrives through SetText (or the Text property) and through TypeChar and
 * Backspace; each path drops disallowed characters and stops at the length limit, then reports to
 * the parent container. Activation passes KeyboardVisible to the game's keyboard toggle, and Draw
 * highlights focus and blinks a caret.
 */
using System.Linq;

internal class TextBoxElement : ChildWidget
{
    private uint textId;
    private float size;
    private float hoverScale;
    private float letterSpacing;
    private SpriteFlags alignment;
    private System.Text.StringBuilder text;
    private uint maxLength;
    private string allowedChars;
    private Alignment font;
    private Rgba backColor;
    private Rgba focusColor;
    private bool keyboardVisible;

    public TextBoxElement(PanelLayout2 layout) : this(layout.TextBoxStyle)
    {
    }

    public TextBoxElement(PanelLayout2.TextBoxSpec style) : base(style)
    {
        this.textId = style.TextId;
        this.size = style.FontSize;
        this.hoverScale = style.HoverScale;
        this.letterSpacing = style.LetterSpacing;
        this.alignment = style.Alignment;
        this.text = new System.Text.StringBuilder();
        // Defaults are 10 characters and a character set from the string table; AnyCharTextBox
        // widens both.
        this.maxLength = 10u;
        this.allowedChars = StringTable.Get(3035);
        this.font = style.Font;
        this.backColor = style.BackColor;
        this.focusColor = style.FocusColor;
        this.keyboardVisible = false;
    }

    public void Configure(uint textId, float size, SpriteFlags alignment = SpriteFlags.Default, float letterSpacing = 0f)
    {
        this.textId = textId;
        this.size = size;
        this.letterSpacing = letterSpacing;
        this.alignment = alignment;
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

    public float LetterSpacing
    {
        get { return this.letterSpacing; }
        set { this.letterSpacing = value; }
    }

    public SpriteFlags Alignment
    {
        get { return this.alignment; }
        set { this.alignment = value; }
    }

    /// <summary>
    /// Replaces the whole text, silently skipping disallowed characters and any past MaxLength,
    /// then raises only OnValueChanged, not OnTextEdited; Parent must be set since it is
    /// dereferenced unchecked. Example: MaxLength 3 with digits allowed turns "1a2b34" into "123".
    /// </summary>
    public void SetText(string value)
    {
        this.text.Length = 0;
        string source = value;
        for (int i = 0; i < source.Length; i++)
        {
            char c = source[i];
            if (this.allowedChars.Contains(c) && this.text.Length < this.MaxLength)
            {
                this.text.Append(c);
            }
        }

        this.Parent.OnValueChanged(this);
    }

    /// <summary>
    /// Same filtering as the string overload, reading the builder character by character.
    /// </summary>
    public void SetText(System.Text.StringBuilder value)
    {
        this.text.Length = 0;
        for (int i = 0; i < value.Length; i++)
        {
            char c = value[i];
            if (this.allowedChars.Contains(c) && this.text.Length < this.MaxLength)
            {
                this.text.Append(c);
            }
        }

        this.Parent.OnValueChanged(this);
    }

    public string Text
    {
        get { return this.text.ToString(); }
        set { this.SetText(value); }
    }

    public uint MaxLength
    {
        get { return this.maxLength; }
        // Shrinking the limit truncates existing text at once, so "ABCDEFGH" with MaxLength 5
        // becomes "ABCDE", without notifying the parent.
        set
        {
            this.maxLength = value;
            if (this.text.Length > this.maxLength)
            {
                this.text.Length = (int)this.maxLength;
            }
        }
    }

    /// <summary>
    /// Changing the allowed set does not refilter text already entered.
    /// </summary>
    public string AllowedChars
    {
        get { return this.allowedChars; }
        set { this.allowedChars = value; }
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

    public Rgba FocusColor
    {
        get { return this.focusColor; }
        set { this.focusColor = value; }
    }

    public float HoverScale
    {
        get { return this.hoverScale; }
        set { this.hoverScale = value; }
    }

    /// <summary>
    /// Treats hover as a percentage: Size 40, HoverScale 1.05 and hover 50 give 40 + 40 * 0.05 *
    /// 0.5 = 41.
    /// </summary>
    public float ScaledSize(float hover)
    {
        return this.Size + this.Size * (this.HoverScale - 1f) * (hover / 100f);
    }

    public bool IsCaretOn
    {
        get
        {
            // The caret is on for the first half of each second of engine time: at 12345 ms, 345 /
            // 1000 = 0.345 is below 0.5, so it shows.
            return GameEngine.Instance.ElapsedMilliseconds % 1000L / 1000f < 0.5f;
        }
    }

    public bool KeyboardVisible
    {
        get { return this.keyboardVisible; }
        set { this.keyboardVisible = value; }
    }

    public override void Update(WidgetContainer container, float x, float y, bool active)
    {
    }

    public override void Draw(WidgetContainer container, ISpriteBatch batch, float x, float y, float hover)
    {
        Rgba drawColor = this.BackColor;
        // The focus color wins outright; hover only blends toward it while unfocused.
        if (this.HasFocus)
        {
            drawColor = this.focusColor;
        }
        else if (hover > 0f)
        {
            drawColor = drawColor.LerpPercent(this.focusColor, hover);
        }

        if (!this.IsEnabled)
        {
            drawColor = this.ToDisabledColor(drawColor);
        }

        // The caret appears only when focused, in the on half of the blink, and once the
        // container's transition has reached 100.
        bool showCaret = this.HasFocus && this.IsCaretOn && container.TransitionPercent == 100f;
        batch.DrawWrappedText(
            this.TextId,
            this.ScaledSize(hover),
            x, y, this.Width, this.Height,
            this.text,
            this.Alignment,
            this.Font,
            drawColor.ScaleAlphaPercent(container.TransitionPercent),
            showCaret,
            new float?(this.LetterSpacing));
    }

    public float TextWidth
    {
        get
        {
            // Measures at the unscaled size, so it does not grow with hover as drawing does.
            return GameEngine.Instance.GameInterface.MeasureWrapped(this.textId, this.size, this.text, new float?(this.LetterSpacing));
        }
    }

    /// <summary>
    /// Both flags follow IsEnabled, so a disabled box reports itself neither interactive nor a text
    /// input.
    /// </summary>
    public override bool IsInteractive
    {
        get { return this.IsEnabled; }
    }

    public override bool IsTextInput
    {
        get { return this.IsEnabled; }
    }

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

    internal override void Activate()
    {
        base.Activate();
        // KeyboardVisible is passed on every activation, so false is sent as well as true.
        GameEngine.Instance.Game.SetKeyboardVisible(this.keyboardVisible);
    }

    internal override void TypeChar(char c)
    {
        // Typed characters are rejected at the limit or when not in AllowedChars; accepted ones
        // raise OnValueChanged and then OnTextEdited.
        if (this.text.Length >= this.maxLength)
        {
            return;
        }

        if (!this.allowedChars.Contains(c))
        {
            return;
        }

        this.text.Append(c);
        this.Parent.OnValueChanged(this);
        this.Parent.OnTextEdited(this);
    }

    internal override void Backspace()
    {
        // On empty text nothing is removed and no events are raised.
        if (this.text.Length > 0)
        {
            this.text.Length = this.text.Length - 1;
            this.Parent.OnValueChanged(this);
            this.Parent.OnTextEdited(this);
        }
    }
}
