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

    public override void Render(ISpriteBatch batch)
    {
    }

    public override void Reset()
    {
    }

    public override float Value
    {
        get
        {
            return GameEngine.Instance.ScreenManager.GetTransitionPercent(this.container);
        }
    }

    public override bool IsEnabled
    {
        get
        {
            return GameEngine.Instance.ScreenManager.IsActive(this.container);
        }
    }
}
