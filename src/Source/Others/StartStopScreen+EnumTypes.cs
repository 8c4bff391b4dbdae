/// <summary>
/// Declares uint enums whose members run consecutively from 0, plus a UiScreen that is offered only
/// while the game session reports a pending reward. StartStopScreen places one button in each of
/// two fade panels. It draws the game session or, during a transition, the previous screen. It
/// routes keys and button presses to two actions: moving to the shared ResultsScreen from
/// ComponentHub, or a step that enables hints, plays the rat's celebration and starts time
/// tracking.
/// </summary>
internal class EnumTypes
{
    public enum Phase : uint
    {
        Value0 = 0u,
        Value1 = Value0 + 1u
    }

    public enum Flag : uint
    {
        Value0 = 0u
    }

    public enum Stage : uint
    {
        Value0 = 0u,
        Value1 = Value0 + 1u,
        Value2 = Value1 + 1u
    }

    /// <summary>
    /// Nested in EnumTypes, so the unqualified ButtonCode in the screen below, with members such as
    /// Space and Escape, refers to a different type.
    /// </summary>
    public enum ButtonCode : uint
    {
        Value0 = 0u,
        Value1 = Value0 + 1u,
        Value2 = Value1 + 1u,
        Value3 = Value2 + 1u,
        Value4 = Value3 + 1u,
        Value5 = Value4 + 1u,
        Value6 = Value5 + 1u,
        Value7 = Value6 + 1u,
        Value8 = Value7 + 1u,
        Value9 = Value8 + 1u,
        Value10 = Value9 + 1u,
        Value11 = Value10 + 1u
    }

    public enum SignalCode : uint
    {
        Value0 = 0u,
        Value1 = Value0 + 1u,
        Value2 = Value1 + 1u,
        Value3 = Value2 + 1u,
        Value4 = Value3 + 1u,
        Value5 = Value4 + 1u,
        Value6 = Value5 + 1u,
        Value7 = Value6 + 1u,
        Value8 = Value7 + 1u,
        Value9 = Value8 + 1u,
        Value10 = Value9 + 1u,
        Value11 = Value10 + 1u,
        Value12 = Value11 + 1u,
        Value13 = Value12 + 1u,
        Value14 = Value13 + 1u,
        Value15 = Value14 + 1u,
        Value16 = Value15 + 1u,
        Value17 = Value16 + 1u,
        Value18 = Value17 + 1u,
        Value19 = Value18 + 1u,
        Value20 = Value19 + 1u
    }

    public enum Direction : uint
    {
        Value0 = 0u,
        Value1 = Value0 + 1u,
        Value2 = Value1 + 1u,
        Value3 = Value2 + 1u,
        Value4 = Value3 + 1u,
        Value5 = Value4 + 1u,
        Value6 = Value5 + 1u,
        Value7 = Value6 + 1u,
        Value8 = Value7 + 1u
    }
}

internal class StartStopScreen : UiScreen
{
    private AnchoredPosition leftAnchor;
    private ControlBase pauseButton;
    private AnchoredPosition rightAnchor;
    private ControlBase backButton;

    public override uint ClipMask
    {
        get { return 7u; }
    }

    public override Alignment ClipMode
    {
        get { return Alignment.Center; }
    }

    public override bool IsAvailable
    {
        get { return GameSession.Instance.IsPendingReward; }
    }

    public override void Initialize()
    {
        // The Direction values 0 and 1 are cast to AnchorSide, so which side each panel takes
        // depends on AnchorSide's numbering.
        leftAnchor = new PanelLayout.FadePanel((AnchoredPosition.AnchorSide)EnumTypes.Direction.Value0);
        AddPanel(leftAnchor);
        backButton = new ToolbarIcons.ChevronLeftButton(0f);
        leftAnchor.AddItem(backButton);
        rightAnchor = new PanelLayout.FadePanel((AnchoredPosition.AnchorSide)EnumTypes.Direction.Value1);
        AddPanel(rightAnchor);
        pauseButton = new ToolbarIcons.PauseButton(0f);
        rightAnchor.AddItem(pauseButton);
    }

    public override void Refresh()
    {
        GameSession.Instance.FocusOnPlayer();
    }

    public override void OnActivityChanged(bool active)
    {
        GameSession.Instance.Update(!active);
    }

    public override void OnRelease()
    {
        PushScreen(ComponentHub.Instance.ResultsScreen, false);
    }

    public override void DrawContent(ISpriteBatch batch)
    {
        // While a transition from an earlier screen has not reached exactly 100 percent, the
        // earlier screen is drawn in place of the session.
        if (PreviousScreen != null && TransitionPercent != 100f)
        {
            PreviousScreen.OnDraw(batch);
        }
        else
        {
            GameSession.Instance.Draw(batch, !IsHovered);
        }
    }

    public override void OnKeyDown(ButtonCode button)
    {
        // Skipping the intro reacts to key press, while showing results reacts to key release.
        if (button == ButtonCode.Space || button == ButtonCode.Start)
        {
            SkipIntro();
        }
    }

    public override void OnKeyUp(ButtonCode button)
    {
        if (button == ButtonCode.Escape || button == ButtonCode.Back)
        {
            ShowResults();
        }
    }

    public override void OnEngaged(Widget widget)
    {
        // Matching is by reference against the buttons built in Initialize, so the pause button
        // leads to results and the back button to SkipIntro.
        if (object.ReferenceEquals(widget, pauseButton))
        {
            ShowResults();
        }
        else if (object.ReferenceEquals(widget, backButton))
        {
            SkipIntro();
        }
    }

    private void ShowResults()
    {
        TransitionTo(ComponentHub.Instance.ResultsScreen, DefaultFadeSpeed, 100f, false);
    }

    private void SkipIntro()
    {
        // Does nothing unless the rat reports IsInteractive, so presses made while it is not
        // interactive have no effect.
        if (GameSession.Instance.Rat.IsInteractive)
        {
            ProgressStore.Instance.HintsEnabled = true;
            GameSession.Instance.Rat.Celebrate(GameEngine.Instance.Audio);
            GameSession.Instance.BeginTimeTracking();
        }
    }
}
