class ScrollHandle : TextBox {

    uint          appearanceCombo;

    const float   BorderRatio = 0.1f;
    const float   TextHeightRatio = 0.6f;

    public ScrollHandle(uint configAppearanceCombo) : base( 0f, 0f, 0f, 0f ) {
        appearanceCombo = configAppearanceCombo;
    }
    
    public override void Draw(UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage) {
        // nothing to do - we'll draw in a moment when our parent calls back
    }

    public override void __n9cbfda62d4c52c99db7d31c5(UiScreen parentPanelForm, ISpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage) {
        Rgba colourTop = new Rgba(0.5f, 1f, 0.75f, 0f).ScaleAlphaPercent(parentPanelForm.frj);
        Rgba colourBottom = new Rgba(0.5f, 1f, 0.75f, 0.1f + 0.05f * pointerOverHighlightPercentage / 100f ).ScaleAlphaPercent(parentPanelForm.frj);
        float border = fxf * BorderRatio;
        // background
        batcher.DrawGrid(controlAbsoluteX + border, controlAbsoluteY + border, fxe - (border*2f), fxf - (border*2f), Alignment.enq, colourTop, colourTop, colourBottom, colourBottom);
        // text
        Rgba textColour = new Rgba(0.9f, 1f, 1f, 0.9f + (0.1f * pointerOverHighlightPercentage / 100f) ).ScaleAlphaPercent(parentPanelForm.frj);
         bool showCursor = fxk && IsBlinkOn && parentPanelForm.frj == 100f;
        batcher.DrawWrappedText( appearanceCombo, fxf * TextHeightRatio, controlAbsoluteX + border*2f, controlAbsoluteY, fxe - (border*2f), fxf, GetTextBuilder(), SpriteFlags.gcc, Alignment.enq, textColour, showCursor, null );
    }
}
