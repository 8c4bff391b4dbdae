/// <summary>
/// Text box that shows the on-screen keyboard when activated, accepts up to 256 characters, and
/// allows every character from space (32) through code 255.
/// </summary>
internal class AnyCharTextBox : TextBoxElement
{
    public AnyCharTextBox(PanelLayout2 layout) : this(layout.TextBoxStyle)
    {
    }

    public AnyCharTextBox(PanelLayout2.TextBoxSpec style) : base(style)
    {
        this.MaxLength = 256u;
        System.Text.StringBuilder chars = new System.Text.StringBuilder(224);
        for (char c = ' '; c < 256; c++)
        {
            chars.Append(c);
        }

        this.AllowedChars = chars.ToString();
        this.KeyboardVisible = true;
    }
}
