/// <summary>
/// Takes free text and passes it to the network layer's SendMessage. OnShown clears the box on
/// every showing. Confirming from OK or from the box shows a message when the text is empty or
/// sending fails, and otherwise moves to the results screen. The back button and Activate also go
/// to the results screen.
/// </summary>
internal class NameEntryScreen : GlowButtonBase {
    private LabelElement promptLabel;
    private AnyCharTextBox nameBox;
    private LabelElement hintLabel;
    private LabelElement noteLabel;
    private ScalableWidget okButton;
    private ScalableWidget backButton;
    private Binding messageDialog;
    public override void OnEnter() {
        base.OnEnter();
        promptLabel = new LabelElement(SkinLayout.Instance, 21u);
        AddChild(promptLabel, true);
        nameBox = new AnyCharTextBox(SkinLayout.Instance);
        AddChild(nameBox, true);
        AddChild(new Divider(SkinLayout.Instance, 2f), true);
        okButton = new ScalableWidget(SkinLayout.Instance, 24u);
        AddChild(okButton, true);
        AddChild(new Divider(SkinLayout.Instance), true);
        backButton = new ScalableWidget(SkinLayout.Instance.ListPanelStyle, 25u);
        AddChild(backButton, true);
        AddChild(new Divider(SkinLayout.Instance, 2f), true);
        hintLabel = new LabelElement(SkinLayout.Instance, 22u);
        AddChild(hintLabel, true);
        noteLabel = new LabelElement(SkinLayout.Instance, 23u);
        AddChild(noteLabel, true);
        messageDialog = new Binding(SkinLayout.Instance);
    }
    public override void OnShown() {
        nameBox.SetText("");
    }
    public override void OnSelected(ChildWidget button) {
        if (button == okButton || button == nameBox) {
            // The empty check runs first, so SendMessage is never called with empty text.
            if (nameBox.Text.Length == 0) {
                messageDialog.ShowMessage(this, 26u, 0u);
            } else if (!GameEngine.Instance.Network.SendMessage(nameBox.Text)) {
                messageDialog.ShowMessage(this, 27u, 0u);
            } else {
                PushScreen(ComponentHub.Instance.ResultsScreen, false);
            }
        } else if (button == backButton) {
            Activate();
        }
    }
    public override void Activate() {
        PushScreen(ComponentHub.Instance.ResultsScreen, false);
    }
}
