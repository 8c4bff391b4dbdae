/// <summary>
/// Edits one engine value, GameSurface.DeadZone, through a single slider, in the same pattern as
/// the audio options. OnEnter builds the widgets, OnShowing loads the current value into the
/// slider, and OnValueChanged writes each change straight back. The defaults button puts
/// GameSurface.DefaultDeadZone onto the slider. The back button and Activate return to the extras
/// menu.
/// </summary>
internal class BrightnessScreen : GlowButtonBase {
    private LabelElement titleLabel;
    private LabelElement brightnessLabel;
    private Slider brightnessSlider;
    private ScalableWidget defaultsButton;
    private ScalableWidget backButton;
    public override void OnEnter() {
        base.OnEnter();
        titleLabel = new LabelElement(SkinLayout.Instance.LargeBoxStyle, 56u);
        AddChild(titleLabel, true);
        AddChild(new Divider(SkinLayout.Instance, 2f), true);
        brightnessLabel = new LabelElement(SkinLayout.Instance, 57u);
        AddChild(brightnessLabel, true);
        brightnessSlider = new Slider(SkinLayout.Instance);
        AddChild(brightnessSlider, true);
        AddChild(new Divider(SkinLayout.Instance), true);
        defaultsButton = new ScalableWidget(SkinLayout.Instance.ListPanelStyle, 55u);
        AddChild(defaultsButton, true);
        AddChild(new Divider(SkinLayout.Instance, 1f), true);
        backButton = new ScalableWidget(SkinLayout.Instance.ListPanelStyle, 5u);
        AddChild(backButton, true);
    }
    public override void OnShowing() {
        // The slider is refreshed on every showing so it reflects the value the surface holds
        // right now.
        brightnessSlider.Percent = GameEngine.Instance.GameSurface.DeadZone;
    }
    public override void OnValueChanged(ChildWidget widget) {
        if (widget == brightnessSlider) {
            GameEngine.Instance.GameSurface.DeadZone = brightnessSlider.Percent;
        }
    }
    public override void OnSelected(ChildWidget button) {
        if (button == defaultsButton) {
            brightnessSlider.Percent = GameEngine.Instance.GameSurface.DefaultDeadZone();
        }
        if (button == backButton) {
            Activate();
        }
    }
    public override void Activate() {
        PushScreen(ComponentHub.Instance.ExtraMenu, false);
    }
}
