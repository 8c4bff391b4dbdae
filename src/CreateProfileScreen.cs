/// <summary>
/// Collects a profile name and asks the input state to create a profile with it. The text box is
/// limited to the engine's allowed name characters and maximum length. It can be filled with the
/// settings' suggested name by a button or by Control+V. Confirming, from the OK button or the box
/// itself, shows a success or an error message. Only the success dialog's result moves on to the
/// results screen, so after an error the player stays to edit the name.
/// </summary>
internal class CreateProfileScreen : GlowButtonBase {
    private LabelElement titleLabel;
    private TextBoxElement nameBox;
    private ScalableWidget helpButton;
    private ScalableWidget suggestButton;
    private ScalableWidget okButton;
    private ScalableWidget backButton;
    private Binding successDialog;
    private Binding errorDialog;
    public override void OnEnter() {
        base.OnEnter();
        titleLabel = new LabelElement(SkinLayout.Instance.LargeBoxStyle, 69u);
        AddChild(titleLabel, true);
        AddChild(new Divider(SkinLayout.Instance, 2f), true);
        nameBox = new TextBoxElement(SkinLayout.Instance);
        nameBox.AllowedChars = GameEngine.Instance.InputState.AllowedNameChars;
        nameBox.MaxLength = GameEngine.Instance.InputState.MaxNameLength;
        AddChild(nameBox, true);
        AddChild(new Divider(SkinLayout.Instance, 2f), true);
        helpButton = new ScalableWidget(SkinLayout.Instance.ListPanelStyle, 70u);
        AddChild(helpButton, true);
        suggestButton = new ScalableWidget(SkinLayout.Instance.ListPanelStyle, 71u);
        AddChild(suggestButton, true);
        AddChild(new Divider(SkinLayout.Instance, 2f), true);
        okButton = new ScalableWidget(SkinLayout.Instance, 0u);
        AddChild(okButton, true);
        AddChild(new Divider(SkinLayout.Instance, 1f), true);
        backButton = new ScalableWidget(SkinLayout.Instance.ListPanelStyle, 5u);
        AddChild(backButton, true);
        successDialog = new Binding(SkinLayout.Instance);
        errorDialog = new Binding(SkinLayout.Instance);
    }
    public override void HandleKeyDown(ButtonCode action) {
        IPlayerStats surface = GameEngine.Instance.GameSurface;
        // While either Control key is held, every key except V is swallowed here instead of
        // reaching the base handler; V fills in the suggested name.
        if (!surface.IsButtonDown(ButtonCode.ControlLeft) && !surface.IsButtonDown(ButtonCode.ControlRight)) {
            base.HandleKeyDown(action);
        } else {
            if (action == ButtonCode.V) {
                UseSuggestedName();
            }
        }
    }
    public override void OnSelected(ChildWidget button) {
        if (button == okButton || button == nameBox) {
            if (GameEngine.Instance.InputState.TryCreateProfile(nameBox.Text)) {
                successDialog.ShowMessage(this, 72u, 0u);
            } else {
                errorDialog.ShowMessage(this, 73u, 0u);
            }
        }
        if (button == helpButton) {
            GameEngine.Instance.Settings.ShowHelp();
        }
        if (button == suggestButton) {
            UseSuggestedName();
        }
        if (button == backButton) {
            Activate();
        }
    }
    /// <summary>
    /// A result from the error dialog is ignored, which leaves the screen open with the entered
    /// text intact.
    /// </summary>
    public override void OnDialogResult(Binding dialog) {
        if (dialog == successDialog) {
            PushScreen(ComponentHub.Instance.ResultsScreen, false);
        }
    }
    public override void Activate() {
        PushScreen(ComponentHub.Instance.ResultsScreen, false);
    }
    private void UseSuggestedName() {
        nameBox.SetText(GameEngine.Instance.Settings.SuggestedName);
    }
}
