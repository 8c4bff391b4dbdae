/// <summary>
/// Runs a modal dialog with a message and one or two buttons, shown for an owner screen. Open
/// stores the owner and a copy of the text, resets the dialog state, registers with the screen and
/// then runs the OnOpen hook. Each Update advances the opening fade and the button highlights,
/// follows the pointer, and counts down any timeout. Key and touch handlers pick a button, and
/// every exit goes through Close. Close reports index 0 as accepted and anything else as cancelled.
/// Geometry is worked out again from the layout styles on each call, centred in the game bounds.
/// </summary>
public class Binding
{
    /// <summary>
    /// With OpenSeconds this sets the animation step of 100 / (0.25 × 60) ≈ 6.67 percentage points
    /// per Update, so the opening fade and each highlight fade take 15 calls.
    /// </summary>
    private const float FrameRate = 60f;
    private const float OpenSeconds = 0.25f;
    /// <summary>
    /// Lines of label height kept for the message; TextHeight is the label style's height times
    /// this.
    /// </summary>
    private const float TextRows = 3f;

    public delegate void OpenHandler();

    public delegate void UpdateHandler();

    /// <summary>
    /// Signature of the DialogHooks.DrawFrame callback that Draw uses for the box behind the
    /// dialog; DrawNoFrame fits it and paints nothing.
    /// </summary>
    public delegate void FramePainter(ISpriteBatch batch, float x, float y, float width, float height, float alpha, bool opaque);

    private PanelLayout2 layout;
    private IInputSink owner;
    private System.Text.StringBuilder text;
    /// <summary>
    /// Text ids of the buttons, left to right; index 0 is the accepting one (see Choose).
    /// </summary>
    private uint[] buttons;
    /// <summary>
    /// One highlight per button, 0 to 100, faded toward 100 for the chosen button and toward 0 for
    /// the rest.
    /// </summary>
    private float[] highlights;
    private int choice;
    /// <summary>
    /// Button index under the last touch press, or -1 when none.
    /// </summary>
    private int pressed;
    private float openPercent;
    /// <summary>
    /// Auto-close limit in Update calls; 0 turns it off. Open does not reset it, so a value from
    /// SetTimeout also applies to later dialogs until it is set again.
    /// </summary>
    private float timeoutFrames;
    private float elapsedFrames;

    public Binding(PanelLayout2 layout)
    {
        this.layout = layout;
        this.owner = null;
        this.text = new System.Text.StringBuilder();
        this.buttons = new uint[0];
        this.highlights = new float[0];
        this.choice = 0;
        this.pressed = -1;
        this.openPercent = 0f;
        this.timeoutFrames = 0f;
        this.elapsedFrames = 0f;
    }

    public static void DrawNoFrame(ISpriteBatch batch, float x, float y, float width, float height, float alpha, bool opaque)
    {
    }

    public void ShowMessage(IInputSink owner, uint textId, uint buttonId)
    {
        this.Open(owner, GameEngine.Instance.Texts.BuildLabel(textId), new uint[] { buttonId });
    }

    public void ShowText(IInputSink owner, System.Text.StringBuilder message, uint buttonId)
    {
        this.Open(owner, message, new uint[] { buttonId });
    }

    public void ShowConfirm(IInputSink owner, uint textId, uint yesId, uint noId)
    {
        this.Open(owner, GameEngine.Instance.Texts.BuildLabel(textId), new uint[] { yesId, noId });
    }

    /// <summary>
    /// Converts seconds to Update calls: SetTimeout(3, 60) gives 180, so the dialog cancels itself
    /// on the 180th Update after opening.
    /// </summary>
    public void SetTimeout(float seconds, float framesPerSecond)
    {
        this.timeoutFrames = seconds * framesPerSecond;
    }

    /// <summary>
    /// Appending into the dialog's own builder copies the message, so later edits to the caller's
    /// builder leave the shown text alone. The screen is told of the dialog before the OnOpen hook
    /// runs.
    /// </summary>
    private void Open(IInputSink screen, System.Text.StringBuilder message, uint[] buttonIds)
    {
        this.owner = screen;
        this.text.Length = 0;
        this.text.Append(message);
        this.buttons = buttonIds;
        this.highlights = new float[buttonIds.Length];
        this.choice = 0;
        this.pressed = -1;
        this.openPercent = 0f;
        this.elapsedFrames = 0f;
        screen.OpenDialog(this);

        if (this.layout.DialogHooks.OnOpen != null)
        {
            this.layout.DialogHooks.OnOpen();
        }
    }

    /// <summary>
    /// Clearing owner before the callbacks makes a second Close do nothing. It also lets a callback
    /// open a new dialog through a Show method without that new owner being wiped afterwards.
    /// </summary>
    private void Close(bool accepted)
    {
        IInputSink screen = this.owner;
        if (screen == null)
        {
            return;
        }

        this.owner = null;
        screen.CloseDialog(this);
        if (accepted)
        {
            screen.OnDialogResult(this);
        }
        else
        {
            screen.OnDialogCancelled(this);
        }
    }

    /// <summary>
    /// Only the first button accepts; any other index, such as the second button of ShowConfirm,
    /// reports a cancel like Back or a timeout.
    /// </summary>
    private void Choose(int index)
    {
        this.Close(index == 0);
    }

    internal void Update()
    {
        if (this.owner == null)
        {
            return;
        }

        this.openPercent += 100f / (OpenSeconds * FrameRate);
        if (this.openPercent > 100f)
        {
            this.openPercent = 100f;
        }

        float step = 100f / (OpenSeconds * FrameRate);
        for (int i = 0; i < this.highlights.Length; i++)
        {
            // The chosen button rises by one step and the others fall, clamped to 0..100, so a
            // change of choice cross-fades over 15 updates.
            this.highlights[i] += (i == this.choice) ? step : -step;
            if (this.highlights[i] < 0f)
            {
                this.highlights[i] = 0f;
            }

            if (this.highlights[i] > 100f)
            {
                this.highlights[i] = 100f;
            }
        }

        if (this.layout.DialogHooks.OnUpdate != null)
        {
            this.layout.DialogHooks.OnUpdate();
        }

        IPlayerStats input = GameEngine.Instance.GameSurface;
        // A pointer over a button takes the choice; a pointer elsewhere leaves the key or pad
        // choice as it is.
        int hovered = this.ButtonAt(input.PointerX, input.PointerY);
        if (hovered >= 0)
        {
            this.choice = hovered;
        }

        if (this.timeoutFrames > 0f)
        {
            this.elapsedFrames++;
            // Once the elapsed count reaches the limit the dialog closes as cancelled.
            if (this.elapsedFrames >= this.timeoutFrames)
            {
                this.Close(false);
            }
        }
    }

    internal void HandleKeyDown(ButtonCode button)
    {
        // Keys are dropped until the opening fade reaches 100, 15 updates after Open.
        if (this.openPercent < 100f)
        {
            return;
        }

        switch (button)
        {
            case ButtonCode.ArrowLeft:
            case ButtonCode.DPadLeft:
            case ButtonCode.LeftStickLeft:
            case ButtonCode.RightStickLeft:
                // Left and right keep the choice within 0 to buttons.Length - 1 and do not wrap
                // around.
                if (this.choice > 0)
                {
                    this.choice--;
                }
                return;
            case ButtonCode.ArrowRight:
            case ButtonCode.DPadRight:
            case ButtonCode.LeftStickRight:
            case ButtonCode.RightStickRight:
                if (this.choice < this.buttons.Length - 1)
                {
                    this.choice++;
                }
                return;
            case ButtonCode.Enter:
            case ButtonCode.Space:
            case ButtonCode.ButtonA:
            case ButtonCode.ButtonStart:
                this.Choose(this.choice);
                return;
        }
    }

    internal void HandleKeyUp(ButtonCode button)
    {
        // Back cancels even while the dialog is still opening, unlike the keys in HandleKeyDown.
        if (button == ButtonCode.Back || button == ButtonCode.GamepadBack)
        {
            this.Close(false);
        }
    }

    internal void HandlePress(TouchState touch)
    {
        // Records which button the touch went down on, or -1, and moves the highlight there at
        // once.
        this.pressed = this.ButtonAt(touch.EndX, touch.EndY);
        if (this.pressed >= 0)
        {
            this.choice = this.pressed;
        }
    }

    internal void HandleRelease(TouchState touch)
    {
        if (this.openPercent < 100f)
        {
            return;
        }

        int released = this.ButtonAt(touch.StartX, touch.StartY);
        // A button is chosen only when this hit test gives the same index as the press, so a touch
        // that ends off the row or on another button does nothing.
        if (released >= 0 && released == this.pressed)
        {
            this.Choose(released);
        }

        this.pressed = -1;
    }

    /// <summary>
    /// Opacity percent for drawing: the smaller of the dialog's opening percent and the owner's
    /// TransitionPercent, so the dialog fades along with its screen.
    /// </summary>
    private float Alpha
    {
        get
        {
            float alpha = this.openPercent;
            if (this.owner != null && this.owner.TransitionPercent < alpha)
            {
                alpha = this.owner.TransitionPercent;
            }

            return alpha;
        }
    }

    private float TextHeight
    {
        get { return this.layout.LabelStyle.Height * TextRows; }
    }

    private float ButtonHeight
    {
        get { return this.layout.ButtonStyle.Height; }
    }

    private float BoxHeight
    {
        // Label offset, three text rows, then one and a half button heights: the button row takes
        // one height, with a quarter above it (see ButtonTop) and a quarter below.
        get { return this.layout.LabelStyle.Y + this.TextHeight + this.ButtonHeight * 1.5f; }
    }

    private float BoxTop
    {
        get
        {
            IBounds bounds = GameEngine.Instance.Game.Bounds;
            // Centres the box vertically; for example, bounds top 0, height 720 and a box 300 high
            // give 210.
            return bounds.Top + (bounds.Height - this.BoxHeight) / 2f;
        }
    }

    private float ContentLeft
    {
        get
        {
            IBounds bounds = GameEngine.Instance.Game.Bounds;
            // Centres the layout's own width inside the game bounds, then adds the label's X
            // offset.
            return bounds.Left + (bounds.Width - this.layout.Metrics.Width) / 2f + this.layout.LabelStyle.X;
        }
    }

    private float ContentWidth
    {
        get { return this.layout.LabelStyle.Width; }
    }

    private float ButtonWidth
    {
        get
        {
            // With no buttons the division below would be by zero, so the whole content width is
            // returned.
            if (this.buttons.Length == 0)
            {
                return this.ContentWidth;
            }

            // Buttons share the content width equally; for example, 600 wide with two buttons
            // gives 300 each.
            return this.ContentWidth / this.buttons.Length;
        }
    }

    private float ButtonTop
    {
        get { return this.BoxTop + this.layout.LabelStyle.Y + this.TextHeight + this.ButtonHeight * 0.25f; }
    }

    /// <summary>
    /// Returns -1 when the dialog is closed or the point is off the button row. Edges are
    /// inclusive, so a point exactly on a shared edge goes to the left button.
    /// </summary>
    private int ButtonAt(float x, float y)
    {
        if (this.owner == null)
        {
            return -1;
        }

        if (y < this.ButtonTop || y > this.ButtonTop + this.ButtonHeight)
        {
            return -1;
        }

        for (int i = 0; i < this.buttons.Length; i++)
        {
            float left = this.ContentLeft + this.ButtonWidth * i;
            if (x >= left && x <= left + this.ButtonWidth)
            {
                return i;
            }
        }

        return -1;
    }

    internal void Draw(ISpriteBatch batch)
    {
        if (this.owner == null)
        {
            return;
        }

        float alpha = this.Alpha;
        IBounds bounds = GameEngine.Instance.Game.Bounds;
        // The frame spans the full width of the game bounds, wider than the content column.
        this.layout.DialogHooks.DrawFrame(batch, bounds.Left, this.BoxTop, bounds.Width, this.BoxHeight, alpha, false);

        PanelLayout2.LabelSpec label = this.layout.LabelStyle;
        batch.DrawWrappedText(label.TextId, label.Size, this.ContentLeft, this.BoxTop + label.Y, this.ContentWidth, this.TextHeight, this.text, SpriteFlags.Center, label.Font, label.BackColor.ScaleAlphaPercent(alpha), false, new float?(label.Spacing));

        PanelLayout2.HighlightSpec button = this.layout.HighlightStyle;
        for (int i = 0; i < this.buttons.Length; i++)
        {
            Rgba color = button.BackColor.LerpPercent(button.HoverColor, this.highlights[i]);
            // Colour and text size follow the button's highlight. With HoverScale 1.2 and
            // highlight 50, the size is 1.1 times the button style's size.
            float size = this.layout.ButtonStyle.Size * (1f + (button.HoverScale - 1f) * this.highlights[i] / 100f);
            batch.DrawWrappedText(button.TextId, size, this.ContentLeft + this.ButtonWidth * i, this.ButtonTop, this.ButtonWidth, this.ButtonHeight, GameEngine.Instance.Texts.BuildLabel(this.buttons[i]), SpriteFlags.Center, button.Font, color.ScaleAlphaPercent(alpha), false, new float?(button.Spacing));
        }
    }
}
