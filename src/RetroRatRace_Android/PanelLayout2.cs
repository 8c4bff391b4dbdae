/// <summary>
/// Derives a default style spec for each widget kind from the screen size, so screens can build
/// widgets from one layout object. The constructor computes a margin, content width and row heights
/// once and hands them to each spec; the nested spec classes carry position, size, colors and text
/// settings, which the widget constructors read. Every spec is exposed through a settable property
/// so a caller can swap or edit it before building widgets.
/// </summary>
public class PanelLayout2
{
    private PanelLayout2.ResourceSet dialogHooks;
    private PanelLayout2.WindowMetrics metrics;
    private PanelLayout2.LabelSpec labelStyle;
    private PanelLayout2.ButtonSpec buttonStyle;
    private PanelLayout2.DividerSpec dividerStyle;
    private PanelLayout2.HighlightSpec highlightStyle;
    private PanelLayout2.HighlightSpec altHighlightStyle;
    private PanelLayout2.SelectionSpec selectionStyle;
    private PanelLayout2.ScrollBarSpec scrollBarStyle;
    private PanelLayout2.TextBoxSpec textBoxStyle;
    private PanelLayout2.SliderSpec sliderStyle;

    /// <summary>
    /// Example for 1280 by 720: margin 64, content width 1152, row height 60, tall row height 90,
    /// divider height 22.5. Each spec's Y receives a fraction of its row height (15 for the 0.25
    /// factor, 7.5 for the 0.125 factor used by the selection spec), not a screen position.
    /// </summary>
    public PanelLayout2(float screenWidth, float screenHeight)
    {
        float margin = screenWidth * 0.05f;
        float contentWidth = screenWidth - margin * 2f;
        float rowHeight = screenHeight / 12f;
        float tallRowHeight = screenHeight / 8f;
        float insetFactor = 0.25f;
        float smallInsetFactor = 0.125f;
        float dividerHeight = screenHeight / 32f;

        this.dialogHooks = new PanelLayout2.ResourceSet();
        this.metrics = new PanelLayout2.WindowMetrics(screenWidth, screenHeight);
        this.labelStyle = new PanelLayout2.LabelSpec(margin, contentWidth, rowHeight, rowHeight * insetFactor);
        this.buttonStyle = new PanelLayout2.ButtonSpec(margin, contentWidth, rowHeight, rowHeight * insetFactor);
        this.dividerStyle = new PanelLayout2.DividerSpec(margin, contentWidth, dividerHeight, 0f);
        this.highlightStyle = new PanelLayout2.HighlightSpec(margin, contentWidth, tallRowHeight, tallRowHeight * insetFactor);
        this.altHighlightStyle = new PanelLayout2.HighlightSpec(margin, contentWidth, rowHeight, rowHeight * insetFactor);
        this.selectionStyle = new PanelLayout2.SelectionSpec(margin, contentWidth, rowHeight, rowHeight * smallInsetFactor);
        // The scroll bar spec gets no margin: it is twice as wide as it is tall (180 by 90 in the
        // example) and sits at 0,0; ListPager moves its arrow buttons with SetPosition.
        this.scrollBarStyle = new PanelLayout2.ScrollBarSpec(tallRowHeight * 2f, tallRowHeight);
        this.textBoxStyle = new PanelLayout2.TextBoxSpec(margin, contentWidth, rowHeight, rowHeight * insetFactor);
        this.sliderStyle = new PanelLayout2.SliderSpec(margin, contentWidth, rowHeight, rowHeight * insetFactor);
    }

    public ResourceSet DialogHooks
    {
        get { return this.dialogHooks; }
        set { this.dialogHooks = value; }
    }

    public WindowMetrics Metrics
    {
        get { return this.metrics; }
        set { this.metrics = value; }
    }

    public LabelSpec LabelStyle
    {
        get { return this.labelStyle; }
        set { this.labelStyle = value; }
    }

    public ButtonSpec ButtonStyle
    {
        get { return this.buttonStyle; }
        set { this.buttonStyle = value; }
    }

    public DividerSpec DividerStyle
    {
        get { return this.dividerStyle; }
        set { this.dividerStyle = value; }
    }

    public HighlightSpec HighlightStyle
    {
        get { return this.highlightStyle; }
        set { this.highlightStyle = value; }
    }

    public HighlightSpec AltHighlightStyle
    {
        get { return this.altHighlightStyle; }
        set { this.altHighlightStyle = value; }
    }

    public SelectionSpec SelectionStyle
    {
        get { return this.selectionStyle; }
        set { this.selectionStyle = value; }
    }

    public ScrollBarSpec ScrollBarStyle
    {
        get { return this.scrollBarStyle; }
        set { this.scrollBarStyle = value; }
    }

    public TextBoxSpec TextBoxStyle
    {
        get { return this.textBoxStyle; }
        set { this.textBoxStyle = value; }
    }

    public SliderSpec SliderStyle
    {
        get { return this.sliderStyle; }
        set { this.sliderStyle = value; }
    }

    private static readonly Rgba Gray = new Rgba(128, 128, 128, 255);

    private static readonly Rgba LightGray = new Rgba(192, 192, 192, 255);

    private static readonly Rgba PaleGray = new Rgba(224, 224, 224, 255);

    /// <summary>
    /// Whole-screen dimensions; spacing and padding stay zero unless set afterward.
    /// </summary>
    public class WindowMetrics
    {
        public float Width;
        public float Height;
        public float HorizontalSpacing;
        public float VerticalSpacing;
        public float HorizontalPadding;
        public float VerticalPadding;
        public WidgetContainer.AnchorFlags Alignment = WidgetContainer.AnchorFlags.Default;

        public WindowMetrics(float screenWidth, float screenHeight)
        {
            this.Width = screenWidth;
            this.Height = screenHeight;
        }
    }

    /// <summary>
    /// The constructor order is x, width, height, y, unlike the usual x, y, width, height; both
    /// delegate fields start null.
    /// </summary>
    public class ElementBounds
    {
        public float X;

        public float Width;

        public float Height;

        public float Y;

        public ChildWidget.FocusEffect FocusEffect;

        public ChildWidget.ElementPainter HighlightPainter;

        public ElementBounds(float x, float width, float height, float y)
        {
            X = x;
            Width = width;
            Height = height;
            Y = y;
            FocusEffect = null;
            HighlightPainter = null;
        }
    }

    /// <summary>
    /// OnOpen is left null and DrawFrame defaults to Binding.DrawNoFrame, so a frame callback is
    /// present unless replaced.
    /// </summary>
    public class ResourceSet
    {
        public Binding.OpenHandler OnOpen;

        public Binding.UpdateHandler OnUpdate;

        public Binding.FramePainter DrawFrame;

        public ResourceSet()
        {
            this.OnUpdate = null;
            this.DrawFrame = new Binding.FramePainter(Binding.DrawNoFrame);
        }
    }

    /// <summary>
    /// Text size starts equal to the element height; BackColor is gray.
    /// </summary>
    public class LabelSpec : PanelLayout2.ElementBounds
    {
        public uint TextId;
        public float Size;
        public float Spacing;
        public Alignment Font;
        public SpriteFlags Alignment = SpriteFlags.Default;
        public Rgba BackColor = PanelLayout2.Gray;

        public LabelSpec(float x, float width, float height, float y) : base(x, width, height, y)
        {
            this.Size = height;
        }
    }

    /// <summary>
    /// Adds nothing to LabelSpec; it is a distinct type held in its own ButtonStyle slot.
    /// </summary>
    public class ButtonSpec : PanelLayout2.LabelSpec
    {
        public ButtonSpec(float x, float width, float height, float y) : base(x, width, height, y)
        {
        }
    }

    public class DividerSpec : PanelLayout2.ElementBounds
    {
        public DividerSpec(float x, float width, float height, float y) : base(x, width, height, y)
        {
        }
    }

    /// <summary>
    /// Adds a light gray hover color and a HoverScale of 1.1; Size is set to height again, matching
    /// LabelSpec.
    /// </summary>
    public class HighlightSpec : PanelLayout2.LabelSpec
    {
        public Rgba HoverColor = PanelLayout2.LightGray;

        public float HoverScale = 1.1f;

        public HighlightSpec(float x, float width, float height, float y) : base(x, width, height, y)
        {
            this.Size = height;
        }
    }

    /// <summary>
    /// Also carries the pale gray color ListItem draws when selected.
    /// </summary>
    public class SelectionSpec : PanelLayout2.HighlightSpec
    {
        public Rgba SelectedColor = PanelLayout2.PaleGray;

        public SelectionSpec(float x, float width, float height, float y) : base(x, width, height, y)
        {
        }
    }

    /// <summary>
    /// Position is 0,0; Size follows the height rather than the width.
    /// </summary>
    public class ScrollBarSpec : PanelLayout2.HighlightSpec
    {
        public ScrollBarSpec(float width, float height) : base(0f, width, height, 0f)
        {
            this.Size = height;
        }
    }

    /// <summary>
    /// Does not derive from LabelSpec, so its text settings are named FontSize and LetterSpacing;
    /// TextBoxElement copies them into size and letterSpacing, and uses the smaller HoverScale of
    /// 1.05 and a light gray FocusColor.
    /// </summary>
    public class TextBoxSpec : PanelLayout2.ElementBounds
    {
        public uint TextId;
        public float FontSize;
        public float LetterSpacing;
        public Alignment Font;
        public float HoverScale = 1.05f;
        public SpriteFlags Alignment = SpriteFlags.Default;
        public Rgba BackColor = PanelLayout2.Gray;
        public Rgba FocusColor = PanelLayout2.LightGray;

        public TextBoxSpec(float x, float width, float height, float y) : base(x, width, height, y)
        {
            this.FontSize = height;
        }
    }

    /// <summary>
    /// Renderer starts null, which makes Slider fall back to Slider.DrawDefault. Step is in
    /// percent; with Step 1 and RepeatRate 2, holding a direction key moves the slider across its
    /// full range in about 120 frames (see Slider.RepeatFrames).
    /// </summary>
    public class SliderSpec : PanelLayout2.ElementBounds
    {
        public Slider.RenderDelegate Renderer;
        public Alignment Font;
        public Rgba BackColor = PanelLayout2.Gray;
        public Rgba ThumbColor = PanelLayout2.LightGray;
        public float ThumbSize = 1f;
        public float TrackPadding = 2f;
        public float Step = 1f;
        public float RepeatRate = 2f;

        public SliderSpec(float x, float width, float height, float y) : base(x, width, height, y)
        {
        }
    }
}
