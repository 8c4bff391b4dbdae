/// <summary>
/// Paints shaded highlights and bands from a light and a dark tone.
/// </summary>
internal class TonePainter : CanvasPainter
{
    /// <summary>
    /// Alpha of the dark outer color for the wide glow in PaintHighlight. It stays 0 unless set, so
    /// the glow fades to nothing at its edge.
    /// </summary>
    public float topTarget;
    /// <summary>
    /// Alpha of the dark outer color for the wide band; it is also 0 unless set.
    /// </summary>
    public float bandTarget;
    public float topBandLevel = 0.175f;
    public float midLevel = 0.8f;
    public float midFade = 0.1f;
    public float midWidth = 0.075f;
    public float bandStart = 0.15f;
    public float bottomStart = 0.6f;
    public float bottomEnd = 0.4f;
    public float bottomWidth = 0.03125f;
    public float fadeRatio = 0.25f;

    public TonePainter(PixelCanvas canvas)
        : base(canvas)
    {
    }

    /// <summary>
    /// Paint a soft radial glow with a small bright core.
    /// </summary>
    public void PaintHighlight(Rgb light, Rgb dark)
    {
        // Additive mode adds each pass's alpha to what is already there, so the core builds on the
        // glow instead of replacing it.
        GradientPainter painter = new GradientPainter(Canvas) { BlendMode = Toggle.On };
        painter.FillRadialGradient(
            new FloatColor(light.RedFraction, light.GreenFraction, light.BlueFraction, topBandLevel),
            new FloatColor(dark.RedFraction, dark.GreenFraction, dark.BlueFraction, topTarget),
            1f);
        // With the default midWidth of 0.075, this pass covers only the centre, where alpha falls
        // from midLevel to midFade.
        painter.FillRadialGradient(
            new FloatColor(light.RedFraction, light.GreenFraction, light.BlueFraction, midLevel),
            new FloatColor(dark.RedFraction, dark.GreenFraction, dark.BlueFraction, midFade),
            midWidth);
    }

    /// <summary>
    /// Paint a vertical band with faded ends and a thin bright line in the middle.
    /// </summary>
    public void PaintBand(Rgb light, Rgb dark)
    {
        GradientPainter painter = new GradientPainter(Canvas) { BlendMode = Toggle.On };
        painter.FillHorizontalGradient(
            new FloatColor(light.RedFraction, light.GreenFraction, light.BlueFraction, bandStart),
            new FloatColor(dark.RedFraction, dark.GreenFraction, dark.BlueFraction, bandTarget),
            1f,
            false);
        // Fading after the wide band but before the thin line softens only the band's ends, so the
        // line keeps its alpha. With fadeRatio 0.25 and a height of 64, 16 rows at each end are
        // scaled up from zero alpha.
        painter.FadeTop((uint)(Canvas.Height * fadeRatio));
        painter.FadeBottom((uint)(Canvas.Height * fadeRatio));
        // The small bottomWidth keeps the bright line narrow. With clip off, pixels beyond it get
        // an extrapolated color whose alpha, once clamped, drops to zero away from the centre.
        painter.FillHorizontalGradient(
            new FloatColor(light.RedFraction, light.GreenFraction, light.BlueFraction, bottomStart),
            new FloatColor(dark.RedFraction, dark.GreenFraction, dark.BlueFraction, bottomEnd),
            bottomWidth,
            false);
    }

    /// <summary>
    /// Paint a band that changes from one pair of tones and width at the top to another at the bottom.
    /// </summary>
    public void PaintBandTransition(Rgb light, Rgb dark, Rgb startLight, Rgb startDark, float startWidth)
    {
        GradientPainter painter = new GradientPainter(Canvas) { BlendMode = Toggle.On };
        // The start tones and startWidth apply to the top row, and the plain tones at full width
        // apply to the bottom row. Each row in between is interpolated.
        painter.FillHorizontalBlend(
            new FloatColor(startLight.RedFraction, startLight.GreenFraction, startLight.BlueFraction, bandStart),
            new FloatColor(startDark.RedFraction, startDark.GreenFraction, startDark.BlueFraction, bandTarget),
            startWidth,
            new FloatColor(light.RedFraction, light.GreenFraction, light.BlueFraction, bandStart),
            new FloatColor(dark.RedFraction, dark.GreenFraction, dark.BlueFraction, bandTarget),
            1f);
        painter.FadeTop((uint)(Canvas.Height * fadeRatio));
        painter.FadeBottom((uint)(Canvas.Height * fadeRatio));
        // At the top, the line width is scaled by startWidth so it stays in proportion to the band
        // there.
        painter.FillHorizontalBlend(
            new FloatColor(startLight.RedFraction, startLight.GreenFraction, startLight.BlueFraction, bottomStart),
            new FloatColor(startDark.RedFraction, startDark.GreenFraction, startDark.BlueFraction, bottomEnd),
            bottomWidth * startWidth,
            new FloatColor(light.RedFraction, light.GreenFraction, light.BlueFraction, bottomStart),
            new FloatColor(dark.RedFraction, dark.GreenFraction, dark.BlueFraction, bottomEnd),
            bottomWidth);
    }
}
