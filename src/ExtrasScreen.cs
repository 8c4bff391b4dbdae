/// <summary>
/// Shows a title, a subtitle and three credit lines, followed by three buttons. One button calls
/// InputState.ShowMore, one opens the create-profile screen, and one returns to the results screen,
/// the same target Activate uses. Flash runs a transition from this screen to itself.
/// </summary>
internal class ExtrasScreen : GlowButtonBase {
    private LabelElement titleLabel;
    private LabelElement subtitleLabel;
    private LabelElement creditLine1;
    private LabelElement creditLine2;
    private LabelElement creditLine3;
    private ScalableWidget moreButton;
    private ScalableWidget backButton;
    private ScalableWidget optionsButton;
    public override void OnEnter() {
        base.OnEnter();
        titleLabel = new LabelElement(SkinLayout.Instance.LargeBoxStyle, 74u);
        AddChild(titleLabel, true);
        AddChild(new Divider(SkinLayout.Instance, 2f), true);
        subtitleLabel = new LabelElement(SkinLayout.Instance.SmallBoxStyle, 75u);
        AddChild(subtitleLabel, true);
        AddChild(new Divider(SkinLayout.Instance, 2f), true);
        creditLine1 = new LabelElement(SkinLayout.Instance.TinyBoxStyle, 76u);
        AddChild(creditLine1, true);
        creditLine2 = new LabelElement(SkinLayout.Instance.TinyBoxStyle, 77u);
        AddChild(creditLine2, true);
        creditLine3 = new LabelElement(SkinLayout.Instance.TinyBoxStyle, 78u);
        AddChild(creditLine3, true);
        AddChild(new Divider(SkinLayout.Instance, 2f), true);
        moreButton = new ScalableWidget(SkinLayout.Instance.WidePanelStyle, 79u);
        AddChild(moreButton, true);
        AddChild(new Divider(SkinLayout.Instance, 1f), true);
        optionsButton = new ScalableWidget(SkinLayout.Instance.ListPanelStyle, 81u);
        AddChild(optionsButton, true);
        AddChild(new Divider(SkinLayout.Instance, 1f), true);
        backButton = new ScalableWidget(SkinLayout.Instance.ListPanelStyle, 80u);
        AddChild(backButton, true);
    }
    /// <summary>
    /// This screen is both the source and the target of the transition, which runs at
    /// DefaultFadeSpeed (0.75, set in GlowButtonBase).
    /// </summary>
    public void Flash() {
        TransitionTo(this, DefaultFadeSpeed, 100f, false);
    }
    /// <summary>
    /// Each button is tested with a separate if, but the widget can equal only one of them, so at
    /// most one branch runs per call.
    /// </summary>
    public override void OnSelected(ChildWidget button) {
        if (button == moreButton) {
            GameEngine.Instance.InputState.ShowMore();
        }
        if (button == optionsButton) {
            // This opens CreateProfileScreen, whose back button and success path both lead to the
            // results screen rather than back here.
            PushScreen(ComponentHub.Instance.CreateProfileScreen, false);
        }
        if (button == backButton) {
            Activate();
        }
    }
    public override void Activate() {
        PushScreen(ComponentHub.Instance.ResultsScreen, false);
    }
}
