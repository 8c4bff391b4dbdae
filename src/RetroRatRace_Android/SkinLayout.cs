/// <summary>
/// Builds one shared UI skin. It sizes the base layout from the touch-controls setting, then tunes
/// the inherited label, button, text box, highlight, selection, scroll bar and slider styles, and
/// adds five extra specs that are read through properties. Style painters and focus effects point
/// at the static draw and debris methods below, and the dialog hooks send open, update and frame
/// drawing to the particle emitter in ComponentHub. The drawing methods take alpha as a percent
/// from 0 to 100. All setup happens once, in the private constructor reached through Instance.
/// </summary>
class SkinLayout : PanelLayout2
{
    /// <summary>
    /// Both size pairs keep the same aspect: 140/110 and 178.18182/140 both come to about 1.2727.
    /// </summary>
    private const float CompactWidth = 140f;
    private const float CompactHeight = 110f;
    private const float WideWidth = 178.18182f;
    private const float WideHeight = 140f;

    /// <summary>
    /// Extra specs beyond the inherited styles, set up in the constructor and handed out by the
    /// read-only properties below.
    /// </summary>
    private PanelLayout2.LabelSpec largeBox;
    private PanelLayout2.LabelSpec smallBox;
    private PanelLayout2.LabelSpec tinyBox;
    private PanelLayout2.HighlightSpec listPanel;
    private PanelLayout2.HighlightSpec widePanel;

    /// <summary>
    /// The base size comes from the touch-controls setting read at construction time. The instance
    /// is built once, so changing that setting later does not resize this layout.
    /// </summary>
    private SkinLayout() : base(LayoutWidth, LayoutHeight)
    {
        // These are scaled copies of HighlightStyle's height and Y: 1.25x for large, 0.75x for
        // small and 0.65x for tiny, so a height of 20 gives 25, 15 and 13.
        largeBox = new LabelSpec(HighlightStyle.X, HighlightStyle.Width, HighlightStyle.Height * 1.25f, HighlightStyle.Y * 1.25f);
        smallBox = new LabelSpec(HighlightStyle.X, HighlightStyle.Width, HighlightStyle.Height * 0.75f, HighlightStyle.Y * 0.75f);
        tinyBox = new LabelSpec(HighlightStyle.X, HighlightStyle.Width, HighlightStyle.Height * 0.65f, HighlightStyle.Y * 0.65f);
        listPanel = new HighlightSpec(LabelStyle.X, LabelStyle.Width, LabelStyle.Height, LabelStyle.Y);
        widePanel = new HighlightSpec(HighlightStyle.X, HighlightStyle.Width, HighlightStyle.Height * 1.1f, HighlightStyle.Y * 1.25f);

        // Opening a dialog clears particles, each update advances them, and frame drawing renders
        // their sparks, so all three hooks share one emitter.
        DialogHooks.OnOpen = new Binding.OpenHandler(ClearParticles);
        DialogHooks.OnUpdate = new Binding.UpdateHandler(UpdateParticles);
        DialogHooks.DrawFrame = new Binding.FramePainter(DrawFrame);
        LabelStyle.TextId = 0x02;
        LabelStyle.BackColor = HighlightColor;
        ButtonStyle.TextId = 0x02;
        ButtonStyle.BackColor = HighlightColor;
        // Buttons shrink to 60% of their inherited size.
        ButtonStyle.Size *= 0.6f;
        TextBoxStyle.TextId = 0x02;
        TextBoxStyle.BackColor = SelectionBackColor;
        TextBoxStyle.FocusColor = SelectionHoverColor;
        TextBoxStyle.HighlightPainter = new ChildWidget.ElementPainter(DrawFocusGlow);
        TextBoxStyle.FocusEffect = new ChildWidget.FocusEffect(SpawnSmallDebris);
        HighlightStyle.TextId = 0x03;
        HighlightStyle.Spacing = 2f;
        HighlightStyle.BackColor = HighlightBackColor;
        HighlightStyle.HoverColor = HighlightHoverColor;
        HighlightStyle.HighlightPainter = new ChildWidget.ElementPainter(DrawHighlight);
        HighlightStyle.FocusEffect = new ChildWidget.FocusEffect(SpawnDebris);
        AltHighlightStyle.TextId = 0x03;
        AltHighlightStyle.BackColor = AltBackColor;
        AltHighlightStyle.HoverColor = AltHoverColor;
        AltHighlightStyle.HighlightPainter = new ChildWidget.ElementPainter(DrawHighlight);
        AltHighlightStyle.FocusEffect = new ChildWidget.FocusEffect(SpawnDebris);
        SelectionStyle.TextId = 2;
        SelectionStyle.BackColor = SelectionBackColor;
        SelectionStyle.HoverColor = SelectionHoverColor;
        SelectionStyle.SelectedColor = SelectionTextColor;
        SelectionStyle.HighlightPainter = new ChildWidget.ElementPainter(DrawSelectionGlow);
        SelectionStyle.FocusEffect = new ChildWidget.FocusEffect(SpawnSmallDebris);
        ScrollBarStyle.TextId = 3;
        ScrollBarStyle.Spacing = 2;
        ScrollBarStyle.BackColor = HighlightBackColor;
        ScrollBarStyle.HoverColor = HighlightHoverColor;
        ScrollBarStyle.HighlightPainter = new ChildWidget.ElementPainter(DrawFocusGlow);
        ScrollBarStyle.FocusEffect = new ChildWidget.FocusEffect(SpawnSmallDebris);

        largeBox.TextId = 3;
        largeBox.Spacing = 1f;
        // Large-box text is 15% bigger than highlight text.
        largeBox.Size = HighlightStyle.Size * 1.15f;
        largeBox.BackColor = LabelColor;
        smallBox.TextId = 3;
        smallBox.Spacing = 2;
        smallBox.BackColor = LabelColor;
        tinyBox.TextId = 3;
        tinyBox.Spacing = 2;
        tinyBox.BackColor = TinyLabelColor;
        listPanel.TextId = 3;
        listPanel.Spacing = 2;
        listPanel.BackColor = AltBackColor;
        listPanel.HoverColor = AltHoverColor;
        listPanel.HighlightPainter = new ChildWidget.ElementPainter(DrawHighlight);
        listPanel.FocusEffect = new ChildWidget.FocusEffect(SpawnDebris);
        widePanel.TextId = 3;
        widePanel.Spacing = 2;
        widePanel.BackColor = WideBackColor;
        widePanel.HoverColor = WideHoverColor;
        widePanel.HighlightPainter = new ChildWidget.ElementPainter(DrawHighlight);
        widePanel.FocusEffect = new ChildWidget.FocusEffect(SpawnDebris);

        SliderStyle.Renderer = new Slider.RenderDelegate(DrawBorderedBox);
        SliderStyle.ThumbSize = 1f;
        SliderStyle.TrackPadding = 1f;
        SliderStyle.BackColor = SliderBackColor;
        SliderStyle.ThumbColor = SliderThumbColor;
        SliderStyle.HighlightPainter = new ChildWidget.ElementPainter(DrawFocusGlow);
        SliderStyle.FocusEffect = new ChildWidget.FocusEffect(SpawnSmallDebris);

        // Order matters here: the label size shrinks to 90% first, and the next line copies that
        // reduced size into SelectionStyle. Swapping the two lines would leave selections at the
        // unshrunk size.
        LabelStyle.Size *= 0.9f;

        SelectionStyle.Size = LabelStyle.Size;
    }

    // シングルトン。
    private static SkinLayout instance = null;
    /// <summary>
    /// Built on first read. The constructor reads GameEngine.Instance.Settings, so that must be
    /// reachable before the first access.
    /// </summary>
    public static SkinLayout Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SkinLayout();
            }
            return instance;
        }
    }

    public LabelSpec SmallBoxStyle
    {
        get { return smallBox; }
    }

    public LabelSpec TinyBoxStyle
    {
        get { return tinyBox; }
    }

    public LabelSpec LargeBoxStyle
    {
        get { return largeBox; }
    }

    public HighlightSpec ListPanelStyle
    {
        get { return listPanel; }
    }

    public HighlightSpec WidePanelStyle
    {
        get { return widePanel; }
    }

    /// <summary>
    /// Touch controls pick the smaller 140x110 size; otherwise the size is about 178.18x140.
    /// </summary>
    private static float LayoutWidth
    {
        get
        {
            if (GameEngine.Instance.Settings.TouchControls)
            {
                return CompactWidth;
            }
            else
            {
                return WideWidth;
            }
        }
    }

    private static float LayoutHeight
    {
        get
        {
            if (GameEngine.Instance.Settings.TouchControls)
            {
                return CompactHeight;
            }
            else
            {
                return WideHeight;
            }
        }
    }

    /// <summary>
    /// Each color getter builds a new value on every read.
    /// </summary>
    private static Rgba HighlightBackColor
    {
        get { return new Rgba(0x00, 0xff, 0xff, 0xc0); }
    }

    private static Rgba HighlightHoverColor
    {
        get { return new Rgba(0xc0, 0xff, 0xff, 0xff); }
    }

    private static Rgba AltBackColor
    {
        get { return new Rgba(0x00, 0xff, 0xff, 0x90); }
    }

    private static Rgba AltHoverColor
    {
        get { return new Rgba(0xc0, 0xff, 0xff, 0xd0); }
    }

    private static Rgba WideBackColor
    {
        get { return new Rgba(0xff, 0xff, 0x80, 0xe0); }
    }

    private static Rgba WideHoverColor
    {
        get { return new Rgba(0xff, 0xff, 0xe0, 0xff); }
    }

    private static Rgba SelectionBackColor
    {
        get { return new Rgba(0xe0, 0xff, 0xff, 0x90); }
    }

    private static Rgba SelectionHoverColor
    {
        get { return new Rgba(0xf0, 0xff, 0xff, 0xe0); }
    }

    private static Rgba SelectionTextColor
    {
        get { return new Rgba(0xff, 0xff, 0xff, 0xff); }
    }

    /// <summary>
    /// Public, and holding the same values as LabelColor.
    /// </summary>
    public static Rgba HighlightColor
    {
        get { return new Rgba(0xc0, 0xff, 0xff, 0x90); }
    }

    private static Rgba LabelColor
    {
        get { return new Rgba(0xc0, 0xff, 0xff, 0x90); }
    }

    private static Rgba SliderBackColor
    {
        get { return new Rgba(0xa0, 0xa0, 0xa0, 0xe0); }
    }

    private static Rgba SliderThumbColor
    {
        get { return new Rgba(0xff, 0xff, 0xff, 0xe0); }
    }

    private static Rgba TinyLabelColor
    {
        get { return new Rgba(0xff, 0xff, 0xa0, 0xe0); }
    }

    public static void ClearParticles()
    {
        // Shares the emitter that DrawFrame draws sparks from.
        ComponentHub.Instance.ParticleEmitter.ClearParticles(true);
    }

    public static void UpdateParticles()
    {
        ComponentHub.Instance.ParticleEmitter.UpdateParticles();
    }

    /// <summary>
    /// Fills the batch, lays a body band across the frame's height, and adds fading edge bands at
    /// its top and bottom. It then draws particle sparks on top.
    /// </summary>
    public static void DrawFrame(ISpriteBatch batch, float x, float y, float width, float height, float alpha, bool opaque)
    {
        IBounds bounds = batch.Bounds;

        // Every color is scaled by alpha, so at alpha 0 the whole frame fades out.
        Rgba fill = new Rgba(0x02, 0x0c, 0x0c, 0xc0).ScaleAlphaPercent(alpha);
        Rgba body = new Rgba(0x04, 0x18, 0x18, 0xa0).ScaleAlphaPercent(alpha);
        Rgba edgeClear = new Rgba(0x00, 0x08, 0x08, 0x00).ScaleAlphaPercent(alpha);
        Rgba edgeDim = new Rgba(0x00, 0x04, 0x04, 0x00).ScaleAlphaPercent(alpha);
        Rgba edgeBright = new Rgba(0x20, 0x80, 0x80, 0xd0).ScaleAlphaPercent(alpha);
        Rgba edgeMid = new Rgba(0x0c, 0x30, 0x30, 0xd0).ScaleAlphaPercent(alpha);
        batch.Submit(fill);
        // The bands span the batch bounds' full width. The x and width arguments are not read.
        batch.DrawGrid(bounds.Left, y, bounds.Width, height, Alignment.None, body);
        // Each edge band is 15% of the frame height. For height 200 that gives 30, so the bottom
        // band starts at y + 170.
        float edgeHeight = height * 0.15f;
        batch.DrawGrid(bounds.Left, y, bounds.Width, edgeHeight, Alignment.Center, edgeMid, edgeBright, edgeDim, edgeClear);
        // The colors run in reverse order here, so the bottom band mirrors the top one.
        batch.DrawGrid(bounds.Left, y + height - edgeHeight, bounds.Width, edgeHeight, Alignment.Center, edgeClear, edgeDim, edgeBright, edgeMid);

        // An opaque frame draws its sparks at full strength (1.0) even while the frame itself is
        // fading.
        if (opaque)
        {
            alpha = 100;
        }
        ComponentHub.Instance.ParticleEmitter.DrawSparks(batch, alpha / 100f);
    }

    /// <summary>
    /// Returns early for zero or negative alpha. It draws a band around the label text plus a faint
    /// band across the whole batch width.
    /// </summary>
    public static void DrawHighlight(ISpriteBatch batch, float x, float y, float alpha, ChildWidget widget)
    {
        if (alpha <= 0)
        {
            return;
        }

        float centerY = y + widget.Height * 0.5f;
        float width = widget.Width;
        if (widget is LabelElement)
        {
            width = ((LabelElement)widget).TextWidth;
        }
        // Widens the text width with a 50 margin. A text width of 40 gives 150, and the next line
        // centers that on the widget, starting 75 left of its middle.
        width = width * 2.5f + 50f;
        float left = x + widget.Width / 2f - width / 2f;
        batch.DrawAligned(7, 6, left, centerY, left + width, centerY, widget.Height * 1.25f, Alignment.Center, new Rgba(160, 255, 255, 128).ScaleAlphaPercent(alpha));
        // This second band is three widget heights tall and much fainter (alpha 32 before
        // scaling).
        batch.DrawAligned(7, 6, batch.Bounds.Left, centerY, batch.Bounds.Right, centerY, widget.Height * 3f, Alignment.Center, new Rgba(64, 255, 255, 32).ScaleAlphaPercent(alpha));
    }

    /// <summary>
    /// A narrower glow: the text width plus 40, which leaves 20 on each side. It is centered on the
    /// widget and drawn at 1.25x the widget's height.
    /// </summary>
    public static void DrawSelectionGlow(ISpriteBatch batch, float x, float y, float alpha, ChildWidget widget)
    {
        if (alpha <= 0)
        {
            return;
        }

        float centerY = y + widget.Height * 0.5f;
        float width = widget.Width;
        if (widget is LabelElement)
        {
            width = ((LabelElement)widget).TextWidth;
        }
        width += 40f;
        float left = x + widget.Width / 2f - width / 2f;
        batch.DrawAligned(7, 6, left, centerY, left + width, centerY, widget.Height * 1.25f, Alignment.Center, new Rgba(192, 255, 255, 64).ScaleAlphaPercent(alpha));
    }

    /// <summary>
    /// Doubles the text width (a text width of 60 glows over 120). It also measures text boxes by
    /// their text, and draws at twice the widget's height.
    /// </summary>
    public static void DrawFocusGlow(ISpriteBatch batch, float x, float y, float alpha, ChildWidget widget)
    {
        if (alpha <= 0)
        {
            return;
        }

        float centerY = y + widget.Height * 0.5f;
        float width = widget.Width;
        if (widget is LabelElement)
        {
            width = ((LabelElement)widget).TextWidth;
        }
        else if (widget is TextBoxElement)
        {
            width = ((TextBoxElement)widget).TextWidth;
        }
        width *= 2;
        float left = x + widget.Width / 2f - width / 2f;
        batch.DrawAligned(7, 6, left, centerY, left + width, centerY, widget.Height * 2f, Alignment.Center, new Rgba(192, 255, 255, 64).ScaleAlphaPercent(alpha));
    }

    /// <summary>
    /// Draws a slider as an outline with corner dots and a fill bar. The shapes are queued in the
    /// shared sliderBatch between Begin and End.
    /// </summary>
    public static void DrawBorderedBox(ISpriteBatch batch, float x, float y, float alpha,
        float hover, Slider slider)
    {
        sliderBatch.Begin(7, Alignment.Center);

        Rgba color = slider.BackColor;
        // Hover blends the back color toward the thumb color first. The disabled conversion then
        // applies to the blended color, and alpha scaling comes last.
        if (hover > 0)
        {
            color = color.LerpPercent(slider.ThumbColor, hover);
        }
        if (!slider.IsEnabled)
        {
            color = slider.ToDisabledColor(color);
        }
        color = color.ScaleAlphaPercent(alpha);
        Rgba lineColor = color.ScaleAlpha(0.75f);
        Rgba cornerColor = color.ScaleAlpha(0.5f);
        Rgba fillColor = color.ScaleAlpha(0.75f);

        // The outline is inset by half the thumb size on every side.
        float left = x + slider.ThumbSize * 0.5f;
        float top = y + slider.ThumbSize * 0.5f;
        float right = x + slider.Width - slider.ThumbSize * 0.5f;
        float bottom = y + slider.Height - slider.ThumbSize * 0.5f;

        sliderBatch.WriteLine(3, left, top, right, top, FixedValues.SliderLineWidth, lineColor);
        sliderBatch.WriteLine(3, left, bottom, right, bottom, FixedValues.SliderLineWidth, lineColor);
        sliderBatch.WriteLine(3, left, top, left, bottom, FixedValues.SliderLineWidth, lineColor);
        sliderBatch.WriteLine(3, right, top, right, bottom, FixedValues.SliderLineWidth, lineColor);
        sliderBatch.WriteDot(2, left, top, FixedValues.SliderCornerSize, cornerColor);
        sliderBatch.WriteDot(2, right, top, FixedValues.SliderCornerSize, cornerColor);
        sliderBatch.WriteDot(2, left, bottom, FixedValues.SliderCornerSize, cornerColor);
        sliderBatch.WriteDot(2, right, bottom, FixedValues.SliderCornerSize, cornerColor);
        // The fill sits inside the thumb size plus the padding, and its width follows Percent.
        // With Width 100 and an inset of 2, the full bar is 96 wide, so 50% draws 48.
        float inset = slider.ThumbSize + slider.TrackPadding;
        sliderBatch.WriteRect(8, x + inset, y + inset, (slider.Width - inset * 2f) * slider.Percent / 100f, slider.Height - inset * 2f, fillColor);

        // Closes the Begin above, using the caller's batch. Each call pairs one Begin with one End
        // on the shared batch.
        sliderBatch.End(batch);
    }

    public static void SpawnDebris(float x, float y, float alpha, ChildWidget widget)
    {
        // Full-size debris. SpawnSmallDebris passes 0.5 instead.
        SpawnScaledDebris(x, y, alpha, widget, 1f);
    }

    public static void SpawnSmallDebris(float x, float y, float alpha, ChildWidget widget)
    {
        SpawnScaledDebris(x, y, alpha, widget, 0.5f);
    }

    /// <summary>
    /// Does nothing at zero alpha. Otherwise it spawns debris over the widget's text area, or over
    /// the whole widget when no text width is available.
    /// </summary>
    public static void SpawnScaledDebris(float x, float y, float alpha,
        ChildWidget widget, float scale)
    {
        if (alpha <= 0)
        {
            return;
        }

        float width;
        if (widget is ScalableWidget)
        {
            width = ((ScalableWidget)widget).TextWidth;
            // Centers the spawn area on the text. A widget 120 wide with text 80 wide moves x
            // right by 20.
            x += (widget.Width - width) / 2f;
        }
        else if (widget is TextBoxElement)
        {
            width = ((TextBoxElement)widget).TextWidth;
            x += (widget.Width - width) / 2f;
        }
        else
        {
            width = widget.Width;
        }
        ComponentHub.Instance.ParticleEmitter.SpawnDebris(x, y, width, widget.Height, scale);
    }

    /// <summary>
    /// A single batch shared by every DrawBorderedBox call. It is created with the type, from a
    /// string table entry.
    /// </summary>
    private static SpriteBatch sliderBatch = new SpriteBatch(StringTable.Get(3157), 0x09, true);
}
