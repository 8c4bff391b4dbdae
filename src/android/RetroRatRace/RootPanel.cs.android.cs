class RootPanel : DockedRegion {

    public RootPanel() : base( DockedRegion.DockSide.kdf, -1000000f, 0f, DockedRegion.DockAlignment.kdj ) {
    }

    protected override void DrawPanel(UiScreen parentPanelForm, SpriteBatch batcher, float xpos, float ypos, float width, float height) {
    }
}
