/*
 * Gathers the display-side building blocks of the game and the engine singleton they read from.
 * PanelLayout and StatusBarPanel size and draw UI panels through GameSession.Instance.Renderer,
 * fading each by the owning screen's transition progress. Rgb and Rgba are byte colour structs
 * whose float inputs are clamped into 0–255. GameEngine is created lazily on first access; Start
 * wires it to the Android activity, builds the renderer, resource registry and profiles once, and
 * switches the turn queue to the first GameScreen. Stop releases the renderer and registry so that
 * a later Start rebuilds them. GameScreen reads its own transition state from the engine's turn
 * queue, and DisplayConfig, TouchState, ScopedTrace and AspectRatio are small value and helper
 * types used around it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleEngineDotNet;

internal class PanelLayout
{
    /// <summary>
    /// Re-read on every access, so it follows the current SfxEnabled setting: 16 when set and 25
    /// otherwise. NarrowSize and ToggleSize work the same way.
    /// </summary>
    public static float WideSize
    {
        get { return (GameEngine.Instance.Settings.SfxEnabled ? 16.0f : 25.0f); }
    }
    public static float NarrowSize
    {
        get { return (GameEngine.Instance.Settings.SfxEnabled ? 8.0f : 15.0f); }
    }
    public static float ToggleSize
    {
        get { return (GameEngine.Instance.Settings.SfxEnabled ? 16.0f : 24.0f); }
    }
    /// <summary>
    /// A static field initializer runs once, when the type is initialized, so Gap keeps the
    /// SfxEnabled state of that moment: (16-8)/2 = 4 when enabled, (25-15)/2 = 5 when disabled.
    /// Later changes to the setting do not update it.
    /// </summary>
    public static float Gap = ((PanelLayout.WideSize - PanelLayout.NarrowSize) / 2.0f);
    public const float BaseSize = 24.0f;
    public const float BorderWidth = 2.5f;
    /// <summary>
    /// Draws a frame panel at 95% of the parent screen's transition fraction. The plain frame is
    /// used when Anchor is Normal, and the highlighted frame for any other anchor side.
    /// </summary>
    public class FramePanel : AnchoredPosition
    {
        public FramePanel(AnchoredPosition.AnchorSide side, float width)
            : base(side, width)
        { }

        protected override void DrawPanel(UiScreen parentPanelForm, SpriteBatch batcher, float xpos, float ypos, float width, float height)
        {
            if (Anchor == AnchorSide.Normal)
                GameSession.Instance.Renderer.DrawFrame(batcher, xpos, ypos, width, height, parentPanelForm.TransitionFraction * 0.95f);
            else
                GameSession.Instance.Renderer.DrawFrameHighlighted(batcher, xpos, ypos, width, height, parentPanelForm.TransitionFraction * 0.95f);
        }
    }

    public class FadePanel : AnchoredPosition
    {
        /// <summary>
        /// ToggleSize is read once here, so the panel stays square at the size current at
        /// construction, even if the setting changes later.
        /// </summary>
        public FadePanel(AnchoredPosition.AnchorSide side)
            : base(side, PanelLayout.ToggleSize, PanelLayout.ToggleSize, AnchoredPosition.Justification.Default)
        { }

        /// <summary>
        /// Uses half of the transition fraction as its strength, so a fully shown screen (fraction
        /// 1.0) draws the fade at 0.5.
        /// </summary>
        protected override void DrawPanel(UiScreen parentPanelForm, SpriteBatch batcher, float xpos, float ypos, float width, float height)
        {
            if (Anchor == AnchorSide.Normal)
                GameSession.Instance.Renderer.DrawFade(batcher, xpos, ypos, width, height, parentPanelForm.TransitionFraction * 0.5f);
            else
                GameSession.Instance.Renderer.DrawFadeHighlighted(batcher, xpos, ypos, width, height, parentPanelForm.TransitionFraction * 0.5f);
        }
    }

    /// <summary>
    /// Draws nothing and only takes up a docked region. Its thickness comes from WideSize, read
    /// when the panel is constructed.
    /// </summary>
    public class EmptyPanel : DockedRegion
    {
        public EmptyPanel(DockedRegion.DockSide side, DockedRegion.DockAlignment alignment)
            : base(side, -1000000.0f, PanelLayout.WideSize, alignment)
        { }

        protected override void DrawPanel(UiScreen parentPanelForm, SpriteBatch batcher, float xpos, float ypos, float width, float height)
        { }
    }
}

/// <summary>
/// An ObjectEditor anchored to the game's top edge, 48 units in from its left edge, with a fixed
/// width of 65. All of its child controls draw only in DrawOverlay and leave Draw empty.
/// </summary>
internal class StatusBarPanel : ObjectEditor
{
    private const float PanelWidth = 65.0f;
    private const float MarginX = 2.0f;
    private const float MarginY = 3.0f;
    private const float TitleHeight = 8.0f;
    private const float LabelHeight = 6.0f;
    private const float EditorHeight = 8.0f;
    private const float SubtitleHeight = 6.0f;
    private const float SubtitleTextSize = 4.5f;
    private const float TextSize = 6.0f;

    /// <summary>
    /// Recomputed on each read, so the constructor and Reposition both use the game bounds current
    /// at that call.
    /// </summary>
    private static float PanelLeft
    {
        get { return GameEngine.Instance.Game.Bounds.Left + 48.0f; }
    }

    public StatusBarPanel()
        : base(PanelLeft, GameEngine.Instance.Game.Bounds.Top, PanelWidth, 0.0f, MarginX, MarginY, SkinLayout.Instance, SkinLayout.Instance.DialogHooks, 107u, 2u, 3u)
    { }

    protected override void DrawPanel(UiScreen parentPanelForm, SpriteBatch batcher, float xpos, float ypos, float width, float height)
    {
        // Draws the bar background at 80% of the transition fraction, so it reaches 0.8 when the
        // screen is fully shown.
        GameSession.Instance.Renderer.DrawStatusBar(batcher, xpos, ypos, width, height, parentPanelForm.TransitionFraction * 0.8f);
    }

    /// <summary>
    /// The Create* overrides replace the base controls with the nested classes below, each given
    /// one of the fixed heights declared above.
    /// </summary>
    protected override CaptionLabel CreateTitle(float x, float y, float w)
    {
        return new HighlightPanel(x, y, w, TitleHeight);
    }

    protected override CaptionLabel CreateSubtitle(float x, float y, float w)
    {
        return new ShadowPanel(x, y, w, SubtitleHeight);
    }

    protected override PropertyEditor CreateValueEditor(float x, float y, float w)
    {
        return new MeterPanel(x, y, w, EditorHeight);
    }

    protected override EnumEditor CreateEnumEditor(float x, float y, float w)
    {
        return new GaugePanel(x, y, w, EditorHeight);
    }

    /// <summary>
    /// Moves the panel back to the same offset from the current bounds' top-left corner, for
    /// example after the game bounds change.
    /// </summary>
    public override void Reposition()
    {
        SetOrigin(PanelLeft, GameEngine.Instance.Game.Bounds.Top);
    }

    public class HighlightPanel : CaptionLabel
    {
        public HighlightPanel(float x, float y, float w, float h)
            : base(x, y, w, h)
        { }

        /// <summary>
        /// Left empty so the label draws nothing in the normal pass. Its text is drawn only in
        /// DrawOverlay.
        /// </summary>
        public override void Draw(UiScreen parentPanelForm, SpriteBatch batch, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage)
        { }

        public override void DrawOverlay(UiScreen form, ISpriteBatch batch, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage)
        {
            // The byte constructor is chosen here, so this is white at alpha 192. At
            // TransitionPercent 50, ScaleAlphaPercent turns that into 192 * 0.5 = 96.
            Rgba hilight = new Rgba(255, 255, 255, 192);
            batch.DrawWrapped(2u, TextSize, controlAbsoluteX, controlAbsoluteY, Width, Height, Value, SpriteFlags.BottomLeft, Alignment.TopLeft, hilight.ScaleAlphaPercent(form.TransitionPercent), null);
        }
    }

    public class ShadowPanel : CaptionLabel
    {
        public ShadowPanel(float x, float y, float w, float h)
            : base(x, y, w, h)
        { }

        public override void Draw(UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage)
        { }

        /// <summary>
        /// Same as HighlightPanel but fainter and smaller: alpha 128 instead of 192, and text size
        /// 4.5 instead of 6.
        /// </summary>
        public override void DrawOverlay(UiScreen form, ISpriteBatch batch, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage)
        {
            Rgba hilight = new Rgba(255, 255, 255, 128);
            batch.DrawWrapped(2u, SubtitleTextSize, controlAbsoluteX, controlAbsoluteY, Width, Height, Value, SpriteFlags.BottomLeft, Alignment.TopLeft, hilight.ScaleAlphaPercent(form.TransitionPercent), null);
        }
    }

    /// <summary>
    /// A value editor drawn in three layers: a translucent black box, a tinted lower half that
    /// grows with pointer hover, and the text in white or red depending on IsValid.
    /// </summary>
    public class MeterPanel : PropertyEditor
    {
        public MeterPanel(float x, float y, float w, float h)
            : base(x, y, w, h)
        { }

        public override void Draw(UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage)
        { }

        public override void DrawOverlay(UiScreen form, ISpriteBatch batch, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage)
        {
            // Integer and float arguments select the float constructor, so each channel goes
            // through ToByte: black with alpha 0.75 * 255 = 191.25, truncated to 191.
            Rgba color = new Rgba(0, 0, 0, 0.75f).ScaleAlphaPercent(form.TransitionPercent);

            batch.DrawGrid(controlAbsoluteX, controlAbsoluteY, Width, Height, Alignment.TopLeft, color);

            // While the editor is enabled, hover strength never drops below 50. For example, 20
            // becomes 50, giving a bottom alpha of 0.7 * 0.5 = 0.35, which ToByte stores as 89
            // before the transition scaling.
            if (IsEnabled && (pointerOverHighlightPercentage < 50.0f)) pointerOverHighlightPercentage = 50.0f;
            Rgba topColor = new Rgba(0, 0, 0, 0);
            // The float constructor turns 0.8 and 0.9 into 204 and 229 (229.5 truncated), giving a
            // pale cyan.
            Rgba botColor = new Rgba(0.8f, 0.9f, 0.9f, 0.7f * pointerOverHighlightPercentage / 100.0f).ScaleAlphaPercent(form.TransitionPercent);

            // Covers only the lower half of the control, starting at Height * 0.5. The two fully
            // transparent colours are passed before the two botColor values.
            batch.DrawGrid(controlAbsoluteX, controlAbsoluteY + Height * 0.5f, Width, Height * 0.5f, Alignment.TopLeft, topColor, topColor, botColor, botColor);

            Rgba frameColor;
            // These also use the float constructor: 255 * 255 is clamped to 255, so valid text is
            // white at alpha 191 and invalid text is red at alpha 191.
            if (IsValid) frameColor = new Rgba(255, 255, 255, 0.75f).ScaleAlphaPercent(form.TransitionPercent);
            else frameColor = new Rgba(255, 0, 0, 0.75f).ScaleAlphaPercent(form.TransitionPercent);

            // Passes IsBlinkOn through, so the text can blink while editing. GaugePanel passes
            // false instead.
            batch.DrawWrappedText(2u, TextSize, controlAbsoluteX, controlAbsoluteY, Width, Height, GetTextBuilder(), SpriteFlags.BottomLeft, Alignment.TopLeft, frameColor, IsBlinkOn, null);
        }
    }

    /// <summary>
    /// Draws like MeterPanel, with two differences: hover strength has no 50% floor, so an
    /// unhovered gauge gets no tint, and the text colour follows IsMatch without blinking.
    /// </summary>
    public class GaugePanel : EnumEditor
    {
        public GaugePanel(float x, float y, float w, float h)
            : base(x, y, w, h)
        { }

        public override void Draw(UiScreen parentPanelForm, SpriteBatch spriteBatcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage)
        { }

        public override void DrawOverlay(UiScreen form, ISpriteBatch batch, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage)
        {
            Rgba color = new Rgba(0, 0, 0, 0.75f).ScaleAlphaPercent(form.TransitionPercent);

            batch.DrawGrid(controlAbsoluteX, controlAbsoluteY, Width, Height, Alignment.TopLeft, color);

            Rgba topColor = new Rgba(0, 0, 0, 0);
            Rgba botColor = new Rgba(0.8f, 0.9f, 0.9f, 0.7f * pointerOverHighlightPercentage / 100.0f).ScaleAlphaPercent(form.TransitionPercent);

            batch.DrawGrid(controlAbsoluteX, controlAbsoluteY + Height * 0.5f, Width, Height * 0.5f, Alignment.TopLeft, topColor, topColor, botColor, botColor);

            Rgba frameColor;
            if (IsMatch) frameColor = new Rgba(255, 255, 255, 0.75f).ScaleAlphaPercent(form.TransitionPercent);
            else frameColor = new Rgba(255, 0, 0, 0.75f).ScaleAlphaPercent(form.TransitionPercent);

            // Shows DisplayText, the chosen value's text, rather than a text builder.
            batch.DrawWrappedText(2u, TextSize, controlAbsoluteX, controlAbsoluteY, Width, Height, DisplayText, SpriteFlags.BottomLeft, Alignment.TopLeft, frameColor, false, null);
        }
    }
}

/// <summary>
/// An opaque colour stored as three bytes. Float inputs are treated as 0–1 fractions and clamped.
/// </summary>
public struct Rgb
{
    private byte red;
    private byte green;
    private byte blue;

    public byte Red
    {
        get { return red; }
        set { red = value; }
    }

    public byte Green
    {
        get { return green; }
        set { green = value; }
    }

    public byte Blue
    {
        get { return blue; }
        set { blue = value; }
    }

    /// <summary>
    /// Converts back to a 0–1 fraction: 255 gives 1.0, and 128 gives about 0.502.
    /// </summary>
    public float RedFraction
    {
        get { return red / 255.0f; }
    }

    public float GreenFraction
    {
        get { return green / 255.0f; }
    }

    public float BlueFraction
    {
        get { return blue / 255.0f; }
    }

    /// <summary>
    /// Maps six named colours to full-intensity channels. Any other Colors value falls through to
    /// white (255, 255, 255).
    /// </summary>
    public Rgb(SimpleEngineDotNet.Colors color)
    {
        switch (color)
        {
            case SimpleEngineDotNet.Colors.Red:
                red = 255;
                green = 0;
                blue = 0;
                break;
            case SimpleEngineDotNet.Colors.Green:
                red = 0;
                green = 255;
                blue = 0;
                break;
            case SimpleEngineDotNet.Colors.Blue:
                red = 0;
                green = 0;
                blue = 255;
                break;
            case SimpleEngineDotNet.Colors.Yellow:
                red = 255;
                green = 255;
                blue = 0;
                break;
            case SimpleEngineDotNet.Colors.Cyan:
                red = 0;
                green = 255;
                blue = 255;
                break;
            case SimpleEngineDotNet.Colors.Magenta:
                red = 255;
                green = 0;
                blue = 255;
                break;
            default:
                red = 255;
                green = 255;
                blue = 255;
                break;
        }
    }

    public Rgb(byte r, byte g, byte b)
    {
        red = r;
        green = g;
        blue = b;
    }

    public Rgb(float r, float g, float b)
    {
        red = ToByte(r);
        green = ToByte(g);
        blue = ToByte(b);
    }

    /// <summary>
    /// Scales a 0–1 fraction to 0–255, clamps it, then truncates. For example, 0.5 becomes 127.5
    /// and is stored as 127, and 1.2 is clamped to 255.
    /// </summary>
    private static byte ToByte(float colorValue)
    {
        colorValue = colorValue * 255.0f;

        if (colorValue < 0.0f)
            colorValue = 0.0f;

        if (colorValue > 255.0f)
            colorValue = 255.0f;

        return (byte)(colorValue);
    }

    /// <summary>
    /// Multiplies a channel by the factor and caps the result at 255. For example, 200 * 0.5 = 100,
    /// and 200 * 1.5 = 300 is capped to 255.
    /// </summary>
    private byte ScaleByte(byte origValue, float factor)
    {
        uint result = (uint)(origValue * factor);

        if (result > 255)
        {
            return 255;
        }

        return (byte)(result);
    }

    /// <summary>
    /// Hashes the formatted string, so two colours that compare equal always format the same and
    /// give the same hash.
    /// </summary>
    public override int GetHashCode()
    {
        return ToString().GetHashCode();
    }

    public override string ToString()
    {
        return String.Format("Color[R={0}, G={1}, B={2}]", red, green, blue);
    }

    /// <summary>
    /// Equal only to another boxed Rgb with the same three channels. Anything else, including null,
    /// compares unequal.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj is Rgb)
        {
            Rgb mc = (Rgb)obj;

            return (((mc.Red == Red) && (mc.Green == Green)) && (mc.Blue == Blue));
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Both operators forward to Equals, so they compare the channel values.
    /// </summary>
    public static bool operator ==(Rgb left, Rgb right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(Rgb left, Rgb right)
    {
        return (!(left.Equals(right)));
    }

    public void SetRgb(byte r, byte g, byte b)
    {
        red = r;
        green = g;
        blue = b;
    }

    public void SetRgbScaled(float r, float g, float b)
    {
        red = ToByte(r);
        green = ToByte(g);
        blue = ToByte(b);
    }

    /// <summary>
    /// The argument is used directly as a multiplier: 0.5 halves each channel, and 2.0 doubles it
    /// up to the 255 cap.
    /// </summary>
    public Rgb Scale(float percentage)
    {
        return new Rgb(ScaleByte(red, percentage), ScaleByte(green, percentage), ScaleByte(blue, percentage));
    }
}

/// <summary>
/// A colour with an alpha channel, stored as four bytes. The Fraction setters and the float
/// constructors clamp 0–1 values through ToByte, and the Scale and Lerp methods return new values
/// without changing this one.
/// </summary>
public struct Rgba
{
    private byte red;
    private byte green;
    private byte blue;
    private byte alpha;

    public byte Red
    {
        get { return red; }
        set { red = value; }
    }

    public byte Green
    {
        get { return green; }
        set { green = value; }
    }

    public byte Blue
    {
        get { return blue; }
        set { blue = value; }
    }

    public byte Alpha
    {
        get { return alpha; }
        set { alpha = value; }
    }

    /// <summary>
    /// Setting 1.5 stores 255 and setting -0.2 stores 0, because the value passes through ToByte.
    /// </summary>
    public float RedFraction
    {
        get { return red / 255.0f; }
        set { red = ToByte(value); }
    }

    public float GreenFraction
    {
        get { return green / 255.0f; }
        set { green = ToByte(value); }
    }

    public float BlueFraction
    {
        get { return blue / 255.0f; }
        set { blue = ToByte(value); }
    }

    public float AlphaFraction
    {
        get { return alpha / 255.0f; }
        set { alpha = ToByte(value); }
    }

    public override string ToString()
    {
        return "Color[R=" + red.ToString() + ", G=" + green.ToString() + ", B=" + blue.ToString() + ", A=" + alpha.ToString();
    }

    /// <summary>
    /// Takes its RGB from the Rgb mapping, so any unmapped Colors value becomes white with the
    /// given alpha.
    /// </summary>
    public Rgba(SimpleEngineDotNet.Colors baseColor, byte alpha)
    {
        Rgb tempColor = new Rgb(baseColor);
        red = tempColor.Red;
        green = tempColor.Green;
        blue = tempColor.Blue;
        this.alpha = alpha;
    }

    public Rgba(Rgb baseColor, byte alpha)
    {
        red = baseColor.Red;
        green = baseColor.Green;
        blue = baseColor.Blue;
        this.alpha = alpha;
    }

    /// <summary>
    /// Shorthand for white with the given alpha, the same as SetWhiteWithAlpha.
    /// </summary>
    public Rgba(byte alpha)
    {
        red = 255;
        green = 255;
        blue = 255;
        this.alpha = alpha;
    }

    public Rgba(byte r, byte g, byte b)
    {
        red = r;
        green = g;
        blue = b;
        alpha = 255;
    }

    public Rgba(byte r, byte g, byte b, byte a)
    {
        red = r;
        green = g;
        blue = b;
        alpha = a;
    }

    /// <summary>
    /// The float overloads below treat alpha, and any float channels, as 0–1 fractions. For
    /// example, an alpha of 0.5 stores 127.
    /// </summary>
    public Rgba(SimpleEngineDotNet.Colors baseColor, float alpha)
    {
        Rgb tempColor = new Rgb(baseColor);
        red = tempColor.Red;
        green = tempColor.Green;
        blue = tempColor.Blue;
        this.alpha = ToByte(alpha);
    }

    public Rgba(Rgb baseColor, float alpha)
    {
        red = baseColor.Red;
        green = baseColor.Green;
        blue = baseColor.Blue;
        this.alpha = ToByte(alpha);
    }

    public Rgba(float alpha)
    {
        red = 255;
        green = 255;
        blue = 255;
        this.alpha = ToByte(alpha);
    }

    public Rgba(float r, float g, float b)
    {
        red = ToByte(r);
        green = ToByte(g);
        blue = ToByte(b);
        alpha = 255;
    }

    public Rgba(float r, float g, float b, float a)
    {
        red = ToByte(r);
        green = ToByte(g);
        blue = ToByte(b);
        alpha = ToByte(a);
    }

    public void SetWhiteWithAlpha(byte alpha)
    {
        red = 255;
        green = 255;
        blue = 255;
        this.alpha = alpha;
    }

    public void SetRgbOpaque(byte r, byte g, byte b)
    {
        red = r;
        green = g;
        blue = b;
        alpha = 255;
    }

    public void SetRgba(byte r, byte g, byte b, byte a)
    {
        red = r;
        green = g;
        blue = b;
        alpha = a;
    }

    /// <summary>
    /// Same clamp-and-truncate conversion as Rgb.ToByte: a 0–1 fraction becomes a byte, with
    /// anything outside the range clamped.
    /// </summary>
    private static byte ToByte(float value)
    {
        float prepVal = value * 255.0f;

        if (prepVal < 0.0f)
            prepVal = 0.0f;

        if (prepVal > 255.0f)
            prepVal = 255.0f;

        return (byte)(prepVal);
    }

    /// <summary>
    /// Moves origValue toward desiredValue by factor. When origValue is larger, it counts up from
    /// desiredValue so the subtraction never goes below zero. For example, 200 toward 100 at 0.25
    /// gives 100 + 100 * 0.75 = 175, and 100 toward 200 at 0.25 gives 125.
    /// </summary>
    private byte LerpByte(byte origValue, byte desiredValue, float factor)
    {
        if (origValue > desiredValue) return (byte)(desiredValue + ((byte)((origValue - desiredValue) * (1.0f - factor))));

        return (byte)(origValue + ((byte)((desiredValue - origValue) * factor)));
    }

    /// <summary>
    /// Changes only alpha. For example, alpha 200 with factor 0.25 becomes 50, and the RGB channels
    /// are copied as they are.
    /// </summary>
    public Rgba ScaleAlpha(float factor)
    {
        return new Rgba(red, green, blue, ScaleByte(alpha, factor));
    }

    /// <summary>
    /// Divides the percentage by 100 before scaling, so 50 halves alpha and 100 leaves it
    /// unchanged. This is how the panels above fade with TransitionPercent.
    /// </summary>
    public Rgba ScaleAlphaPercent(float percentage)
    {
        return new Rgba(red, green, blue, ScaleByte(alpha, percentage / 100.0f));
    }

    /// <summary>
    /// Blends all four channels by the same factor: 0 returns this colour and 1 returns otherColor.
    /// </summary>
    public Rgba Lerp(Rgba otherColor, float factor)
    {
        return new Rgba(LerpByte(red, otherColor.Red, factor), LerpByte(green, otherColor.Green, factor), LerpByte(blue, otherColor.Blue, factor), LerpByte(alpha, otherColor.Alpha, factor));
    }

    public Rgba LerpPercent(Rgba otherColor, float percentage)
    {
        // A percentage is converted to a factor here, so 25 behaves like Lerp with 0.25.
        float convPercent = percentage / 100.0f;
        return new Rgba(LerpByte(red, otherColor.Red, convPercent), LerpByte(green, otherColor.Green, convPercent), LerpByte(blue, otherColor.Blue, convPercent), LerpByte(alpha, otherColor.Alpha, convPercent));
    }

    private byte ScaleByte(byte origValue, float factor)
    {
        uint result = (uint)(origValue * factor);

        if (result > 255)
        {
            return 255;
        }

        return (byte)(result);
    }

}

/// <summary>
/// Thrown by the AspectRatio string constructor when the text cannot be parsed.
/// </summary>
internal class EngineException : System.ApplicationException
{
    public EngineException(string message) : base(message) { }
}

/// <summary>
/// A lazily created singleton. The turn queue, text table, callback registry and message queue
/// exist from construction. The renderer, resource registry and profiles are created only by the
/// first Start after construction or after Stop, so members that use them need Start to have run.
/// </summary>
internal class GameEngine : IGameContext
{
    private System.DateTime startTime;
    private System.Reflection.Assembly callingAssembly;
    private DisplayConfig displayConfig;
    private MenuPanel menuPanel;
    private bool audioEnabled;
    private bool isStarted;
    private static GameEngine instance;
    private TurnQueue turnQueue = new TurnQueue();
    private TextTable textTable = new TextTable();
    private CallbackRegistry callbackRegistry = new CallbackRegistry();
    private ScreenResources profiles;
    private GameRenderer renderer;
    private IResourceRegistry resourceRegistry;
    private IDialogue dialogue;
    private MessageQueue messageQueue = new MessageQueue();

    public System.DateTime StartTime
    {
        get { return startTime; }
    }

    /// <summary>
    /// Wall-clock time measured from when the singleton was constructed, not from when Start was
    /// called.
    /// </summary>
    public long ElapsedMilliseconds
    {
        get
        {
            return (long)((System.DateTime.Now - StartTime).TotalMilliseconds);
        }
    }

    public static GameEngine Instance
    {
        get 
        {
            // The first access to Instance constructs the engine, which also starts the StartTime
            // clock.
            if (instance == null) instance = new GameEngine();
            return instance;
        }
    }

    private GameEngine()
    {
        startTime = System.DateTime.Now;
    }

    /// <summary>
    /// Runs its steps in order, catches any exception, and passes it to
    /// Services.Sound.ReportException instead of rethrowing. The menu panel, dialogue and activity
    /// links are refreshed on every call, while the services and the switch to gameState happen
    /// only when the engine is not already started.
    /// </summary>
    public void Start(Android.App.Activity activity, Android.Views.View containingView, GameScreen gameState, DisplayConfig engineParams, bool androidMode = false, string huaweiClientid = null, string huaweiPrivateKey = null)
    {
        try
        {
            callingAssembly = System.Reflection.Assembly.GetCallingAssembly();
             
            displayConfig = engineParams;

            menuPanel = new MenuPanel(engineParams.Channel, engineParams.LineHeight, engineParams.Border, engineParams.Items);

            dialogue = new NullPlatform();
            
            audioEnabled = true;

            try
            {
                // The handler is removed before it is added, so calling Start repeatedly still
                // leaves exactly one subscription.
                Android.Runtime.AndroidEnvironment.UnhandledExceptionRaiser -= OnUnhandledException;
                Android.Runtime.AndroidEnvironment.UnhandledExceptionRaiser += OnUnhandledException;
            }
            catch (Exception)
            {
            }
            

            ActivityLink.Instance.Activity = activity;
            AssemblyLink.Instance.Assembly = System.Reflection.Assembly.GetCallingAssembly();
            AssemblyLink.Instance.Activity = activity;
            ContextLink.Instance.Context = activity;
            RenderLink.Instance.Activity = activity;
            AndroidMessageSender.Instance.Context = activity;
            
            // isStarted is false on the first call and again after Stop, so this rebuilds the
            // renderer and registry that Stop released. The first screen switch uses zero fade
            // speed.
            if (!isStarted)
            {
                renderer = Services.GetRenderer();
                resourceRegistry = Services.GetAudio(audioEnabled);
                profiles = new ScreenResources(Services.FileSystem);

                turnQueue.SwitchTo(gameState, 0.0f, 0.0f, false);
            }

            // Runs on every Start, including restarts, so the renderer is bound to the current
            // activity and view.
            renderer.Initialize(activity, containingView, engineParams.FullScreen, gameState, androidMode, huaweiClientid, huaweiPrivateKey);

            isStarted = true;
        }
        catch (Exception ex)
        {
            Services.Sound.ReportException(ex);
        }
    }

    private void OnUnhandledException(object sender, Android.Runtime.RaiseThrowableEventArgs a)
    {
        Services.Sound.ReportException(a.Exception);
    }

    public OpenTK.Platform.Android.AndroidGameView GameView
    {
        get { return AppHost.Instance.GameView; }
    }

    /// <summary>
    /// Each resource is released and set to null, so the next Start recreates it. Until then,
    /// members that dereference the renderer, such as FrameNumber, Resume and SetPaused, cannot be
    /// used.
    /// </summary>
    public void Stop()
    {
        if (renderer != null)
        {
            renderer.Release();
            renderer = null;
        }

        if (resourceRegistry != null)
        {
            resourceRegistry.Dispose();
            resourceRegistry = null;
        }

        ScopeTimings.Instance.Close();

        isStarted = false;
    }

    /// <summary>
    /// These accessors read fields of the DisplayConfig passed to Start, so they need Start to have
    /// run first.
    /// </summary>
    internal uint Width
    {
        get { return displayConfig.Width; }
    }

    internal int DefaultEffectsVolume
    {
        get { return displayConfig.ContentWidth; }
    }

    internal int DefaultMusicVolume
    {
        get { return displayConfig.ContentHeight; }
    }

    internal int MinUpdateInterval
    {
        get { return displayConfig.Spacing; }
    }

    internal bool IsFullScreen
    {
        get { return displayConfig.FullScreen; }
    }

    /// <summary>
    /// When the menu is the current screen, this shows its help. Otherwise it opens the menu.
    /// </summary>
    public void ToggleConsole()
    {
        if (turnQueue.Current == menuPanel)
            menuPanel.ShowHelp();
        else
            OpenConsole();
    }

    public void ClearMessages()
    {
        messageQueue.Clear();
    }

    /// <summary>
    /// Sends every queued message to the given printer through the message queue's DispatchAll.
    /// </summary>
    public void PostMessage(ITextPrinter container)
    {
        messageQueue.DispatchAll(container);
    }
    
    /// <summary>
    /// Does nothing while there is no resource registry, that is before Start or after Stop.
    /// </summary>
    public void RefreshHost()
    {
        if (resourceRegistry != null)
        {
            resourceRegistry.Refresh();
            resourceRegistry.TickMusic();
        }
    }

    public IConfigStore DefaultTheme
    {
        get { return profiles.Stores.Settings; }
    }

    public string BuildName
    {
        get { return profiles.ProfileName; }
    }

    public long FrameNumber
    {
        get { return renderer.FrameNumber; }
    }

    public IDialogue InputState
    {
        get { return dialogue; }
    }

    public IAudioBank Settings
    {
        get { return Services.Debugger; }
    }

    public ILogSink Log
    {
        get { return Logger.Instance; }
    }

    /// <summary>
    /// Reloads default texts, resets the renderer layout, and replaces the resource registry with a
    /// fresh one after disposing the old one. It needs Start to have created that registry first.
    /// </summary>
    public void Initialize()
    {
        textTable.LoadDefaults();
        renderer.ResetLayout();
        resourceRegistry.Dispose();
        resourceRegistry = Services.GetAudio(audioEnabled);
        callbackRegistry.Initialize();
    }

    public IGridBuffer Texts
    {
        get { return textTable; }
    }

    public IEventQueue LoadQueue
    {
        get { return callbackRegistry; }
    }

    public IPathService DefaultFont
    {
        get { return Services.FileSystem; }
    }

    public IPathService SecondaryFont
    {
        get { return Services.Storage; }
    }

    public IFileSystem Sprites
    {
        get { return Services.Input; }
    }

    public IResourceTable Profiles
    {
        get { return profiles; }
    }

    public IConfigStore Progress
    {
        get { return profiles.Stores.Progress; }
    }

    public IEntityPool Game
    {
        get { return renderer; }
    }

    public IStatsQuery GameInterface
    {
        get { return renderer; }
    }

    public IPlayerStats GameSurface
    {
        get { return renderer; }
    }

    public IMotionTracker Audio
    {
        get { return resourceRegistry; }
    }

    public IProfileStore Network
    {
        get { return Services.Network; }
    }

    public void OpenConsole()
    {
        // The check stops the menu from being pushed again while it is already current. The switch
        // uses a fade speed of 0.35.
        if (turnQueue.Current != menuPanel) turnQueue.SwitchTo(menuPanel, 0.35f, 0.0f, false);
    }

    public bool HandleInput(GameScreen form)
    {
        // True only when the menu is on top and the screen directly beneath it is the given form.
        return (turnQueue.Current == menuPanel && turnQueue.GetPrevious(menuPanel) == form);
    }

    public void Resume()
    {
        renderer.Resume();
    }

    /// <summary>
    /// Goes through Instance.GameLoop, which is the same renderer, so it needs Start to have run.
    /// </summary>
    public void SetPaused(bool paused)
    {
        Instance.GameLoop.IsPaused = paused;
    }

    internal System.Reflection.Assembly CallingAssembly
    {
        get { return callingAssembly; }
    }

    internal GameRenderer GameLoop
    {
        get { return renderer; }
    }

    internal IRoomVisitor Clock
    {
        get { return renderer; }
    }

    internal IResourceRegistry PlatformHost
    {
        get { return resourceRegistry; }
    }

    internal TurnQueue ScreenManager
    {
        get { return turnQueue; }
    }

    /// <summary>
    /// True only while the menu panel is the turn queue's current screen.
    /// </summary>
    internal bool IsPrimaryView
    {
        get { return (turnQueue.Current == menuPanel); }
    }
}

/// <summary>
/// The base class for screens managed by the engine's turn queue. A screen does not store its own
/// active, previous or transition state; each of those properties asks
/// GameEngine.Instance.ScreenManager on every read.
/// </summary>
public abstract class GameScreen : ITextPrinter
{
    private string typeName;

    public GameScreen()
    {
        // GetType returns the runtime type even when called through base, so this captures the
        // most-derived class name.
        typeName = base.GetType().Name;
    }

    public string TypeName
    {
        get { return typeName; }
    }

    public abstract void OnEnter();

    public abstract void OnUpdate();

    public abstract void OnPause();

    public abstract void OnDraw(ISpriteBatch batch);

    public abstract bool IsBlocking { get; }

    public virtual void OnFocus()
    {
    }

    public virtual bool IsOverlay
    {
        get { return false; }
    }

    public virtual bool IsTransparent
    {
        get { return false; }
    }

    /// <summary>
    /// Used by PushScreen. Subclasses can override these defaults of 0.75 and 50.
    /// </summary>
    public virtual float DefaultFadeSpeed
    {
        get { return 0.75f; }
    }

    public virtual float DefaultPercent
    {
        get { return 50.0f; }
    }

    public virtual bool IsActive
    {
        get { return (GameEngine.Instance.ScreenManager.IsActive(this)); }
    }

    public GameScreen CurrentScreen
    {
        get { return (GameEngine.Instance.ScreenManager.Current); }
    }

    public GameScreen PreviousScreen
    {
        get { return (GameEngine.Instance.ScreenManager.GetPrevious(this)); }
    }

    public virtual float TransitionPercent
    {
        get { return (GameEngine.Instance.ScreenManager.GetTransitionPercent(this)); }
    }

    public float TransitionFraction
    {
        // The transition percent divided by 100. For example, 50 becomes 0.5, the form the panel
        // Draw methods multiply by.
        get { return (TransitionPercent / 100.0f); }
    }

    public bool IsTransitioning
    {
        get { return (GameEngine.Instance.ScreenManager.IsFading); }
    }

    /// <summary>
    /// The input hooks below do nothing by default. A subclass overrides only the events it
    /// handles.
    /// </summary>
    public virtual void OnButtonDown(ButtonCode button)
    {
        return;
    }

    public virtual void OnButtonUp(ButtonCode button)
    {
        return;
    }

    public virtual void WriteChar(char character)
    {
        return;
    }

    public virtual void OnPrimaryTouchDown(uint pointer, TouchState touch)
    {
        return;
    }

    public virtual void OnPrimaryTouchUp(uint pointer, TouchState touch)
    {
        return;
    }

    public virtual void OnSecondaryTouchDown(uint pointer, TouchState touch)
    {
        return;
    }

    public virtual void OnSecondaryTouchUp(uint pointer, TouchState touch)
    {
        return;
    }

    /// <summary>
    /// The same as TransitionTo using this screen's DefaultFadeSpeed and DefaultPercent, which
    /// means the current screen's settings, not those of the screen being pushed.
    /// </summary>
    protected void PushScreen(GameScreen screen, bool immediate = false)
    {
        TransitionTo(screen, DefaultFadeSpeed, DefaultPercent, immediate);
    }

    protected void TransitionTo(GameScreen form, float fadeSpeed, float percent, bool immediate = false)
    {
        GameEngine.Instance.ScreenManager.SwitchTo(form, fadeSpeed, percent, immediate);
    }
}

/// <summary>
/// Forwards to the same reporting call that GameEngine uses for its own failures.
/// </summary>
internal class ErrorReporter
{
    public static void Report(Exception exception)
    {
        Services.Sound.ReportException(exception);
    }
}

/// <summary>
/// Holds a pair of characters and a spacing value, all set once by the constructor.
/// </summary>
internal class KerningPair
{
    public char Left;
    public char Right;
    public float Spacing;

    public KerningPair(char left, char right, float spacing)
    {
        Left = left;
        Right = right;
        Spacing = spacing;
    }
}

/// <summary>
/// Display and menu settings read by GameEngine.Start. The constructor fills every field except the
/// three passed in with a fixed default.
/// </summary>
internal abstract class DisplayConfig
{
    private string title;
    private string subtitle;
    private uint width;
    private int contentWidth;
    private int contentHeight;
    private int itemLimit;
    private int spacing;
    private uint channel;
    private float lineHeight;
    private float border;
    private bool fullScreen;
    private System.Collections.Generic.List<MenuItem> items = new System.Collections.Generic.List<MenuItem>();

    public DisplayConfig(string title, string subtitle, uint width)
    {
        Title = title;
        Subtitle = subtitle;
        Width = width;
        ContentWidth = 100;
        ContentHeight = 80;
        ItemLimit = 50;
        Spacing = 20;
        // Channel starts equal to width, and either can be changed later through its setter.
        Channel = width;
        LineHeight = 6.5f;
        Border = 2.5f;
        FullScreen = false;
    }

    public string Title
    {
        get { return title; }
        set { title = value; }
    }

    public string Subtitle
    {
        get { return subtitle; }
        set { subtitle = value; }
    }

    public uint Width
    {
        get { return width; }
        set { width = value; }
    }

    public int ContentWidth
    {
        get { return contentWidth; }
        set { contentWidth = value; }
    }

    public int ContentHeight
    {
        get { return contentHeight; }
        set { contentHeight = value; }
    }

    public int ItemLimit
    {
        get { return itemLimit; }
        set { itemLimit = value; }
    }

    public int Spacing
    {
        get { return spacing; }
        set { spacing = value; }
    }

    public uint Channel
    {
        get { return channel; }
        set { channel = value; }
    }

    public float LineHeight
    {
        get { return lineHeight; }
        set { lineHeight = value; }
    }

    public float Border
    {
        get { return border; }
        set { border = value; }
    }

    public bool FullScreen
    {
        get { return fullScreen; }
        set { fullScreen = value; }
    }

    /// <summary>
    /// Items is handed to the MenuPanel constructor in GameEngine.Start.
    /// </summary>
    public void AddItem(MenuItem item)
    {
        items.Add(item);
    }

    internal System.Collections.Generic.List<MenuItem> Items
    {
        get { return items; }
    }
}

/// <summary>
/// A touch stored as two points, start and end. The constructor stores prevTouchX and prevTouchY as
/// the end point.
/// </summary>
public struct TouchState
{
    private bool isDown;
    private float startX;
    private float startY;
    private long timestamp;
    private float endX;
    private float endY;

    public TouchState(bool isNewTouch, float x, float y, long timeDown, float prevTouchX, float prevTouchY)
    {
        isDown = isNewTouch;
        startX = x;
        startY = y;
        timestamp = timeDown;
        endX = prevTouchX;
        endY = prevTouchY;
    }

    public bool IsDown { get { return isDown; } }

    public float StartX { get { return startX; } set { startX = value; } }

    public float StartY { get { return startY; } set { startY = value; } }

    public long Timestamp { get { return timestamp; } }

    public float EndX { get { return endX; } set { endX = value; } }

    public float EndY { get { return endY; } set { endY = value; } }

    /// <summary>
    /// Min and size are worked out from both points, so the rectangle is the same whichever way the
    /// touch moved. For example, a start X of 10 and an end X of 4 give MinX 4 and Width 6.
    /// </summary>
    public float MinX { get { return Math.Min(endX, startX); } }

    public float MinY { get { return Math.Min(endY, startY); } }
    
    public float Width { get { return Math.Abs(endX - startX); } }

    public float Height { get { return Math.Abs(endY - startY); } }

    /// <summary>
    /// Shifts both points by the same amount, which keeps Width and Height unchanged.
    /// </summary>
    public void Move(float xChange, float yChange)
    {
        startX += xChange;
        startY += yChange;
        endX += xChange;
        endY += yChange;
    }
}


/// <summary>
/// Calls BeginScope when constructed and EndScope with the same three values when ended. Each call
/// to End or Dispose calls EndScope once.
/// </summary>
internal class ScopedTrace : System.IDisposable
{
    private string category;
    private string parent;
    private string content;

    public ScopedTrace(string category, string parent, string content = "")
    {
        this.category = category;
        this.parent = parent;
        this.content = content;

        ScopeTimings.Instance.BeginScope(category, parent, content);
    }

    public void End()
    {
        ScopeTimings.Instance.EndScope(category, parent, content);
    }

    public void Dispose()
    {
        End();
    }
}

/// <summary>
/// A width-by-height resolution that can be parsed from text such as "1280x720". Its Compare sorts
/// larger resolutions first.
/// </summary>
internal struct AspectRatio : System.Collections.Generic.IComparer<AspectRatio>
{
    private uint width;
    private uint height;

    public uint Width { get { return width; } }

    public uint Height { get { return height; } }

    /// <summary>
    /// For example, 1920x1080 gives 1.78 and counts as widescreen, 1024x768 gives 1.33 and does
    /// not, and a height of 0 gives 0.
    /// </summary>
    public bool IsWidescreen { get { return Ratio(Width, Height) >= 1.4; } }

    public AspectRatio(string resString)
    {
        // Lowercasing first means "1280X720" also splits on x. Text with no x or more than one x
        // fails the length check.
        string[] split = resString.ToLower().Split(new char[] { 'x' });

        if (split.Length != 2)
            throw new EngineException("Problem splitting Res by X in: " + resString);

        uint parsedWidth;

        // uint.TryParse with default settings allows surrounding spaces, so the "1280 x 720" form
        // produced by ToString parses back.
        if (!uint.TryParse(split[0], out parsedWidth))
            throw new EngineException("Problem parsing width in: " + resString);

        uint parsedHeight;

        if (!uint.TryParse(split[1], out parsedHeight))
            throw new EngineException("Problem parsing height in: " + resString);

        width = parsedWidth;
        height = parsedHeight;
    }

    public override string ToString()
    {
        return Width + " x " + Height;
    }

    internal AspectRatio(uint x, uint y)
    {
        width = x;
        height = y;
    }

    private float Ratio(uint n, uint d)
    {
        // For a uint this can only be true when d is 0, and in that case it returns 0 instead of
        // dividing.
        if (d <= 0)
            return 0;

        return ((float)(n) / (float)(d));
    }

    /// <summary>
    /// Compares only its two arguments, not this instance. Larger widths come first, then larger
    /// heights, so 1920x1080 sorts before 1280x720, and 1280x1024 before 1280x720.
    /// </summary>
    public int Compare(AspectRatio x, AspectRatio y)
    {
        if (x.Width > y.Width) return -1;

        if (x.Width < y.Width) return 1;

        if (x.Height > y.Height) return -1;

        if (x.Height < y.Height) return 1;

        return 0;
    }
}
