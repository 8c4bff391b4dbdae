/// <summary>
/// Lets a WidgetContainer stand in as a UiScreen: the refresh, activity, drawing and frame-end
/// hooks do nothing, while transition percent and active state are looked up in the engine's screen
/// manager using the wrapped container.
/// </summary>
internal abstract class ComponentAdapter : UiScreen
{
    private WidgetContainer container;

    public ComponentAdapter(WidgetContainer container)
    {
        this.container = container;
    }

    public override void Refresh()
    {
    }

    public override void OnActivityChanged(bool active)
    {
    }

    public override void DrawContent(ISpriteBatch batch)
    {
    }

    public override void OnFrameEnd()
    {
    }

    public override float TransitionPercent
    {
        get
        {
            return GameEngine.Instance.ScreenManager.GetTransitionPercent(this.container);
        }
    }

    public override bool IsActive
    {
        get
        {
            return GameEngine.Instance.ScreenManager.IsActive(this.container);
        }
    }
}
