/// <summary>
/// Single-line text box for the console command line that draws nothing in Draw and everything in
/// DrawOverlay. It draws a vertical gradient inset by a border, then the current text with an
/// optional blinking cursor.
/// </summary>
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

    public override void DrawOverlay(UiScreen parentPanelForm, ISpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage) {
        Rgba colourTop = new Rgba(0.5f, 1f, 0.75f, 0f).ScaleAlphaPercent(parentPanelForm.TransitionPercent);
        // Hover raises the bottom alpha from 0.1 toward 0.15: at 50 percent highlight it is 0.1 +
        // 0.05*0.5 = 0.125, and the screen's transition percent then scales it.
        Rgba colourBottom = new Rgba(0.5f, 1f, 0.75f, 0.1f + 0.05f * pointerOverHighlightPercentage / 100f ).ScaleAlphaPercent(parentPanelForm.TransitionPercent);
        float border = Height * BorderRatio;
        // background
        batcher.DrawGrid(controlAbsoluteX + border, controlAbsoluteY + border, Width - (border*2f), Height - (border*2f), Alignment.TopLeft, colourTop, colourTop, colourBottom, colourBottom);
        // text
        Rgba textColour = new Rgba(0.9f, 1f, 1f, 0.9f + (0.1f * pointerOverHighlightPercentage / 100f) ).ScaleAlphaPercent(parentPanelForm.TransitionPercent);
         // The cursor appears only once the screen has fully transitioned in, so it does not blink
         // while the console slides.
         bool showCursor = HasFocus && IsBlinkOn && parentPanelForm.TransitionPercent == 100f;
        batcher.DrawWrappedText( appearanceCombo, Height * TextHeightRatio, controlAbsoluteX + border*2f, controlAbsoluteY, Width - (border*2f), Height, GetTextBuilder(), SpriteFlags.MiddleLeft, Alignment.TopLeft, textColour, showCursor, null );
    }
}
