/// <summary>
/// A fixed-label button drawn entirely in DrawOverlay: a tinted gradient rectangle inset by a
/// border, with the text centred over the full bounds. Alpha follows both the hover highlight and
/// the owning screen's transition percent.
/// </summary>
class TextButton : ControlBase {
    uint          appearanceCombo;
    System.Text.StringBuilder text;
    Rgb           colourBase;

    const float   BorderRatio = 0.1f;
    const float   TextHeightRatio = 0.6f;

#region Construction
    public TextButton(uint configAppearanceCombo, string text, Rgb colourBase) : base( 0f, 0f, 0f, 0f ) {
        appearanceCombo = configAppearanceCombo;
        this.text = new System.Text.StringBuilder(text);
        this.colourBase = colourBase;
    }
#endregion

    public override void Draw(UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage) {
        // nothing to do - we'll draw in a moment when our parent calls back
    }
    
    public override void DrawOverlay(UiScreen parentPanelForm, ISpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage) {
        // As highlight goes from 0 to 100, top alpha runs 0.5 to 0.7 and bottom alpha 0.2 to 0.35;
        // at 50 the top is 0.5 + 0.2*0.5 = 0.6.
        Rgba colourTop = new Rgba(colourBase, 0.5f + (0.2f * pointerOverHighlightPercentage / 100f)).ScaleAlphaPercent(parentPanelForm.TransitionPercent);
        Rgba colourBottom = new Rgba(colourBase, 0.2f + (0.15f * pointerOverHighlightPercentage / 100f)).ScaleAlphaPercent(parentPanelForm.TransitionPercent);
        float border = Height * BorderRatio;
        // background
        batcher.DrawGrid(controlAbsoluteX + border, controlAbsoluteY + border, Width - (border*2f), Height - (border*2f), Alignment.TopLeft, colourTop, colourTop, colourBottom, colourBottom);
        // text
        Rgba textColour = new Rgba( 1f, 1f, 1f, 0.75f + (0.25f * pointerOverHighlightPercentage / 100f));
        // Text height is 60 percent of the button height; the text is centred in the full bounds,
        // not in the border inset used by the background.
        batcher.DrawWrappedText( appearanceCombo, Height * TextHeightRatio, controlAbsoluteX, controlAbsoluteY, Width, Height, text, SpriteFlags.MiddleCenter, Alignment.TopLeft, textColour.ScaleAlphaPercent(parentPanelForm.TransitionPercent), false, null );
    }
}
