/// <summary>
/// Shows a title, a paged text box and a back button that returns to the extras menu. OnEnter fills
/// the text box once, from two messages plus lines fetched from the settings, and gives it a hold
/// time of 8. OnShown resets the box each time the screen appears.
/// </summary>
internal class DifficultyScreen : GlowButtonBase {
    private LabelElement titleLabel;
    private PagedTextBox textBox;
    private ScalableWidget backButton;
    public override void OnEnter() {
        base.OnEnter();
        titleLabel = new LabelElement(SkinLayout.Instance.LargeBoxStyle, 66u);
        AddChild(titleLabel, true);
        textBox = new PagedTextBox(SkinLayout.Instance, 10f);
        textBox.AddMessage(67u);
        textBox.AddMessage(68u);
        textBox.AddLines(GameEngine.Instance.Settings.GetTextLines(100u, 75u));
        textBox.HoldTime = 8f;
        AddChild(textBox, true);
        AddChild(new Divider(SkinLayout.Instance), true);
        backButton = new ScalableWidget(SkinLayout.Instance.ListPanelStyle, 5u);
        AddChild(backButton, true);
    }
    public override void OnShown() {
        base.OnShown();
        textBox.Reset();
    }
    public override void OnSelected(ChildWidget button) {
        if (button == backButton) {
            Activate();
        }
    }
    public override void Activate() {
        PushScreen(ComponentHub.Instance.ExtraMenu, false);
    }
}
