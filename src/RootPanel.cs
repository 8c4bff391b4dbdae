/// <summary>
/// Docked container for the console's controls; its DrawPanel is empty, so only its children draw.
/// </summary>
class RootPanel : DockedRegion {

    public RootPanel() : base( DockedRegion.DockSide.Near, -1000000f, 0f, DockedRegion.DockAlignment.End ) {
    }

    protected override void DrawPanel(UiScreen parentPanelForm, SpriteBatch batcher, float xpos, float ypos, float width, float height) {
    }
}
