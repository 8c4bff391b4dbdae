/// <summary>
/// Lets the player set music and effect volumes with two sliders tied to the engine's audio
/// settings. OnEnter builds the widgets once. OnShowing copies the current engine volumes onto the
/// sliders, and OnValueChanged writes a moved slider back to the matching volume. While the effects
/// slider is dragged, OnUpdated plays a test effect at a fixed frame interval. The defaults button
/// puts the engine's default volumes onto the sliders, and the back button, like Activate, returns
/// to the extras menu.
/// </summary>
internal class AudioOptionsScreen : GlowButtonBase {
    private LabelElement titleLabel;
    private LabelElement musicLabel;
    private Slider musicSlider;
    private LabelElement effectsLabel;
    private Slider effectsSlider;
    private ScalableWidget defaultsButton;
    private ScalableWidget backButton;
    public override void OnEnter() {
        base.OnEnter();
        titleLabel = new LabelElement(SkinLayout.Instance.LargeBoxStyle, 52u);
        AddChild(titleLabel, true);
        AddChild(new Divider(SkinLayout.Instance, 2f), true);
        musicLabel = new LabelElement(SkinLayout.Instance, 53u);
        AddChild(musicLabel, true);
        musicSlider = new Slider(SkinLayout.Instance);
        AddChild(musicSlider, true);
        AddChild(new Divider(SkinLayout.Instance), true);
        effectsLabel = new LabelElement(SkinLayout.Instance, 54u);
        AddChild(effectsLabel, true);
        effectsSlider = new Slider(SkinLayout.Instance);
        AddChild(effectsSlider, true);
        AddChild(new Divider(SkinLayout.Instance, 2f), true);
        defaultsButton = new ScalableWidget(SkinLayout.Instance.ListPanelStyle, 55u);
        AddChild(defaultsButton, true);
        AddChild(new Divider(SkinLayout.Instance, 1f), true);
        backButton = new ScalableWidget(SkinLayout.Instance.ListPanelStyle, 5u);
        AddChild(backButton, true);
    }
    public override void OnShowing() {
        // This reads the engine each time the screen shows, not only in OnEnter, so the sliders
        // match volumes that changed since the last visit.
        musicSlider.Percent = GameEngine.Instance.Audio.MusicVolume;
        effectsSlider.Percent = GameEngine.Instance.Audio.EffectsVolume;
    }
    public override void OnUpdated() {
        // This fires only on frames divisible by 60, such as 60, 120 and 180, so a held slider
        // plays one effect per 60 frames rather than one per frame.
        if (effectsSlider.IsDragging && GameEngine.Instance.FrameNumber % 60 == 0L) {
            GameEngine.Instance.Audio.PlayEffect(1u, 4u, 35f, 1f);
        }
    }
    public override void OnValueChanged(ChildWidget widget) {
        if (widget == musicSlider) {
            GameEngine.Instance.Audio.MusicVolume = musicSlider.Percent;
        } else if (widget == effectsSlider) {
            GameEngine.Instance.Audio.EffectsVolume = effectsSlider.Percent;
        }
    }
    public override void OnSelected(ChildWidget button) {
        if (button == defaultsButton) {
            musicSlider.Percent = GameEngine.Instance.Audio.DefaultMusicVolume();
            effectsSlider.Percent = GameEngine.Instance.Audio.DefaultEffectsVolume();
        }
        if (button == backButton) {
            Activate();
        }
    }
    public override void Activate() {
        PushScreen(ComponentHub.Instance.ExtraMenu, false);
    }
}
