/*
 * Hosts the game on Android. Initialize builds a game view inside a frame layout, with an optional
 * ad view over it, hooks the view's load, resize, update and render events and starts its loop.
 * Touches, keys and joystick axes arrive through the listener methods and are kept as held and
 * newly pressed buttons and as primary and secondary touches, with positions turned into fractions
 * of the drawing area. Each update tick runs the screens and then clears the newly pressed set,
 * and each render draws the screen queue, flushes and swaps buffers. GL calls that need a context
 * wait until OnLoad sets attached.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using OpenTK;
using OpenTK.Graphics.ES11;
using OpenTK.Platform.Android;
using SimpleEngineDotNet._EngineInternal.Display.Platform_OpenGLES;

// The renderer on Android: shows the game view, draws with GL ES 1.1 into it, turns its touches and keys
// into the engine's input and runs the screens once a frame.
internal class AppHost : GameRenderer, View.IOnTouchListener, View.IOnKeyListener, View.IOnGenericMotionListener
{
    private static AppHost instance;
    private Activity activity;
    private View adView;
    private CustomGameView_Android view;
    private Android.Widget.FrameLayout layout;
    private DisplayModes displayModes;
    /// <summary>
    /// False from the moment a new view is made until its Load event. ApplyView and OnValueChanged
    /// skip their GL calls while it is false.
    /// </summary>
    private bool attached;
    private bool paused;
    private bool keyboardVisible;
    private int viewWidth;
    private int viewHeight;
    /// <summary>
    /// The drawing area in view pixels, from the top-left corner, as last computed by ApplyView.
    /// </summary>
    private int drawLeft;
    private int drawTop;
    private int drawWidth;
    private int drawHeight;
    private int scalePercent = 100;
    private float pointerX;
    private float pointerY;
    /// <summary>
    /// -1 means no finger is the primary pointer; IsAlive is true only while one is.
    /// </summary>
    private int primaryPointerId = -1;
    private Rgba colour = new Rgba(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
    /// <summary>
    /// Maps each held button to GameEngine's ElapsedMilliseconds at the moment it was first held.
    /// </summary>
    private Dictionary<ButtonCode, long> heldButtons = new Dictionary<ButtonCode, long>();
    /// <summary>
    /// Buttons that went down since the last UpdateInput; the set is cleared every frame.
    /// </summary>
    private HashSet<ButtonCode> pressedButtons = new HashSet<ButtonCode>();
    /// <summary>
    /// Reused vertex buffers: four x,y corners and four RGBA corner colours. They are filled by
    /// each DrawQuad, so drawing allocates nothing.
    /// </summary>
    private float[] quad = new float[8];
    private byte[] quadColours = new byte[16];

    /// <summary>
    /// Private, so Instance is the only way to get the renderer; it is created on first use.
    /// </summary>
    private AppHost()
    {
        displayModes = new DisplayModes(this);
    }

    public static AppHost Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new AppHost();
            }
            return instance;
        }
    }

    public Activity Activity
    {
        get { return activity; }
    }

    internal override AndroidGameView GameView
    {
        get { return view; }
    }

    internal override void Initialize(Activity activity, View view, bool primaryOption, GameScreen screen, bool secondaryOption, string firstText, string secondText)
    {
        this.activity = activity;
        this.adView = view;
        scalePercent = displayModes.Scale;
        if (primaryOption)
        {
            activity.Window.AddFlags(WindowManagerFlags.Fullscreen);
        }
        // A previous view is stopped before its replacement is made, and attached is reset until
        // the new view loads.
        if (this.view != null)
        {
            this.view.Stop();
        }
        attached = false;
        this.view = new CustomGameView_Android(activity);
        this.view.Load += OnLoad;
        this.view.Resize += OnResize;
        this.view.UpdateFrame += OnUpdateFrame;
        this.view.RenderFrame += OnRenderFrame;
        this.view.SetOnKeyListener(this);
        this.view.SetOnTouchListener(this);
        this.view.SetOnGenericMotionListener(this);
        layout = new Android.Widget.FrameLayout(activity);
        // FrameLayout stacks children in the order they are added, so the ad view lies over the
        // game view.
        layout.AddView(this.view);
        if (adView != null)
        {
            layout.AddView(adView);
        }
        activity.SetContentView(layout);
        this.view.ResetKeyboard(activity);
        keyboardVisible = false;
        // Starts the view's loop, asking for 60 updates a second.
        this.view.Run(60.0);
    }

    internal override bool IsSurfaceReady
    {
        // Also needs a non-zero size, which ApplyView sets only once the view has been measured.
        get { return attached && view != null && viewWidth > 0 && viewHeight > 0; }
    }

    // Set while an overlay screen holds the game (see TurnQueue).
    internal override bool IsPaused
    {
        set { paused = value; }
    }

    internal override bool IsAttached
    {
        get { return attached; }
    }

    // The quit confirms and Back while loading leave the app.
    internal override void Resume()
    {
        if (activity != null)
        {
            activity.Finish();
        }
    }

    // What the device is, sent along with the game's form posts.
    internal override GameRenderer.NamePair[] NamePairs
    {
        get
        {
            List<GameRenderer.NamePair> pairs = new List<GameRenderer.NamePair>();
            pairs.Add(new GameRenderer.NamePair("Model", Android.OS.Build.Model));
            pairs.Add(new GameRenderer.NamePair("Manufacturer", Android.OS.Build.Manufacturer));
            pairs.Add(new GameRenderer.NamePair("OsVersion", Android.OS.Build.VERSION.Release));
            pairs.Add(new GameRenderer.NamePair("Screen", displayModes.NativeMode.ToString()));
            if (activity != null)
            {
                // Invariant culture keeps the decimal separator as '.' whatever the device's
                // locale.
                pairs.Add(new GameRenderer.NamePair("Dpi", activity.Resources.DisplayMetrics.Xdpi.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            }
            return pairs.ToArray();
        }
    }

    // Called once a frame: buttons pressed in the frame stop counting as newly pressed.
    public override void UpdateInput()
    {
        UpdateInput(false);
    }

    public override void UpdateInput(bool force)
    {
        // Without force, held buttons and touches stay, so GetButtonTime keeps counting across
        // frames.
        pressedButtons.Clear();
        if (!force)
        {
            return;
        }
        // A forced reset, also used on a touch Cancel, drops every held button and ends every
        // primary and secondary touch.
        heldButtons.Clear();
        CancelPrimaryTouches();
        for (uint slot = 0u; slot < SecondarySlotCount; slot++)
        {
            CancelSecondaryTouch(slot);
        }
        primaryPointerId = -1;
    }

    public override IInventory Display
    {
        get { return displayModes; }
    }

    // Share of the screen the game is drawn on, in percent, centred.
    public override int ScalePercent
    {
        get { return scalePercent; }
        set
        {
            // Clamped to 1..100: 150 becomes 100 and 0 becomes 1. The drawing area is then
            // recomputed at once.
            scalePercent = Math.Max(1, Math.Min(100, value));
            displayModes.Scale = scalePercent;
            ApplyView();
        }
    }

    public override void ResetScale()
    {
        ScalePercent = 100;
    }

    // A new screen starts without the soft keyboard.
    public override void Clear()
    {
        SetKeyboardVisible(false);
    }

    public override void SetKeyboardVisible(bool visible)
    {
        // Returns early when there is no view or activity, or when the keyboard is already in the
        // asked-for state.
        if (view == null || activity == null || visible == keyboardVisible)
        {
            return;
        }
        keyboardVisible = visible;
        if (visible)
        {
            view.ToggleKeyboard(activity, false);
        }
        else
        {
            view.ResetKeyboard(activity);
        }
    }

    // Let go of every sheet and font (their textures go with them).
    public override void Recycle()
    {
        ResetLayout();
    }

    public override bool IsAlive
    {
        get { return primaryPointerId >= 0; }
    }

    // Keys (ButtonCode values are Android keycodes)

    public override string GetButtonName(ButtonCode button)
    {
        return button.ToString();
    }

    public override bool IsButtonDown(ButtonCode button)
    {
        return heldButtons.ContainsKey(button);
    }

    // Seconds the button has been held, 0 when it is up.
    public override float GetButtonTime(ButtonCode button)
    {
        long since;
        // Example: held at 2000 ms and read at 3500 ms gives 1.5 seconds.
        if (!heldButtons.TryGetValue(button, out since))
        {
            return 0f;
        }
        return (GameEngine.Instance.ElapsedMilliseconds - since) / 1000f;
    }

    public override bool WasButtonPressed(ButtonCode button)
    {
        return pressedButtons.Contains(button);
    }

    // View.IOnKeyListener: keep the key state, then let the view turn the key into the screens' events.
    public bool OnKey(View v, Keycode keyCode, KeyEvent e)
    {
        ButtonCode button = (ButtonCode)(int)keyCode;
        if (e.Action == KeyEventActions.Down)
        {
            // HoldButton ignores a button that is already held, so auto-repeated downs keep the
            // first time.
            HoldButton(button);
        }
        else if (e.Action == KeyEventActions.Up)
        {
            // Up events remove the hold whether or not a down was seen.
            heldButtons.Remove(button);
        }
        // The view hands on Back, Enter, Delete and typed characters; the other keys reach the screen in front here.
        bool handedOn = keyCode == Keycode.Back || keyCode == Keycode.Enter || keyCode == Keycode.Del;
        // RepeatCount 0 keeps auto-repeat from sending the screens a fresh down for each repeat.
        if (!handedOn && e.Action == KeyEventActions.Down && e.RepeatCount == 0)
        {
            GameEngine.Instance.ScreenManager.OnButtonDown(button);
        }
        else if (!handedOn && e.Action == KeyEventActions.Up && e.UnicodeChar == 0)
        {
            GameEngine.Instance.ScreenManager.OnButtonUp(button);
        }
        // The view's own handling decides whether the event counts as consumed.
        return view.OnKey(v, keyCode, e);
    }

    // A button held from now on (GetButtonTime counts from here), newly pressed this frame.
    private void HoldButton(ButtonCode button)
    {
        if (!heldButtons.ContainsKey(button))
        {
            heldButtons[button] = GameEngine.Instance.ElapsedMilliseconds;
            pressedButtons.Add(button);
        }
    }

    // View.IOnGenericMotionListener: a joystick's axes (X/Y the left stick, Z/RZ the right) hold the stick buttons past the dead zone.
    public bool OnGenericMotion(View v, MotionEvent e)
    {
        // Only joystick move events are taken; anything else returns false so other handlers can
        // see it.
        if ((e.Source & InputSourceType.Joystick) != InputSourceType.Joystick || e.ActionMasked != MotionEventActions.Move)
        {
            return false;
        }
        SetStick(e.GetAxisValue(Axis.X), e.GetAxisValue(Axis.Y), ButtonCode.LeftStickLeft, ButtonCode.LeftStickRight, ButtonCode.LeftStickUp, ButtonCode.LeftStickDown);
        SetStick(e.GetAxisValue(Axis.Z), e.GetAxisValue(Axis.Rz), ButtonCode.RightStickLeft, ButtonCode.RightStickRight, ButtonCode.RightStickUp, ButtonCode.RightStickDown);
        return true;
    }

    private void SetStick(float x, float y, ButtonCode left, ButtonCode right, ButtonCode up, ButtonCode down)
    {
        // Each axis is tested in both directions: a negative x past the dead zone holds left, a
        // positive one holds right. For y, negative is up.
        SetStickButton(left, ApplyDeadZone(-x) > 0f);
        SetStickButton(right, ApplyDeadZone(x) > 0f);
        SetStickButton(up, ApplyDeadZone(-y) > 0f);
        SetStickButton(down, ApplyDeadZone(y) > 0f);
    }

    // A stick direction is held and let go as a key is, with the screen in front told.
    private void SetStickButton(ButtonCode button, bool held)
    {
        // Nothing happens while the state is unchanged, so the stream of Move events sends each
        // screen event only once per change.
        if (held == heldButtons.ContainsKey(button))
        {
            return;
        }
        if (held)
        {
            HoldButton(button);
            GameEngine.Instance.ScreenManager.OnButtonDown(button);
        }
        else
        {
            heldButtons.Remove(button);
            GameEngine.Instance.ScreenManager.OnButtonUp(button);
        }
    }

    // View.IOnTouchListener: every finger is a secondary touch (slot = pointer id); the first finger down is also the primary pointer.
    public bool OnTouch(View v, MotionEvent e)
    {
        switch (e.ActionMasked)
        {
            case MotionEventActions.Down:
            case MotionEventActions.PointerDown:
                // Down and PointerDown describe the one pointer at ActionIndex.
                TouchDown(e.GetPointerId(e.ActionIndex), ToNormalX(e.GetX(e.ActionIndex)), ToNormalY(e.GetY(e.ActionIndex)));
                break;
            case MotionEventActions.Move:
                // A Move event carries every pointer on screen, so each one is updated.
                for (int i = 0; i < e.PointerCount; i++)
                {
                    TouchMove(e.GetPointerId(i), ToNormalX(e.GetX(i)), ToNormalY(e.GetY(i)));
                }
                break;
            case MotionEventActions.Up:
            case MotionEventActions.PointerUp:
                TouchUp(e.GetPointerId(e.ActionIndex), ToNormalX(e.GetX(e.ActionIndex)), ToNormalY(e.GetY(e.ActionIndex)));
                break;
            case MotionEventActions.Cancel:
                UpdateInput(true);
                break;
        }
        return true;
    }

    private void TouchDown(int id, float x, float y)
    {
        // Only the first finger down becomes primary, until that finger lifts.
        if (primaryPointerId < 0)
        {
            primaryPointerId = id;
            pointerX = x;
            pointerY = y;
            StartPrimaryTouch(0u, x, y);
        }
        // Pointer ids at or beyond SecondarySlotCount still move the primary pointer but get no
        // secondary slot.
        if (id >= 0 && id < SecondarySlotCount)
        {
            StartSecondaryTouch((uint)id, x, y);
        }
    }

    private void TouchMove(int id, float x, float y)
    {
        if (id == primaryPointerId)
        {
            pointerX = x;
            pointerY = y;
            MovePrimaryTouches(x, y);
        }
        if (id >= 0 && id < SecondarySlotCount)
        {
            MoveSecondaryTouch((uint)id, x, y);
        }
    }

    private void TouchUp(int id, float x, float y)
    {
        if (id == primaryPointerId)
        {
            pointerX = x;
            pointerY = y;
            EndPrimaryTouch(0u, x, y);
            // After the primary finger lifts, the next finger to touch down becomes primary;
            // fingers already down are not promoted.
            primaryPointerId = -1;
        }
        if (id >= 0 && id < SecondarySlotCount)
        {
            EndSecondaryTouch((uint)id, x, y);
        }
    }

    private float ToNormalX(float x)
    {
        // Example: drawLeft 100, drawWidth 800 and x 500 gives 0.5. Touches outside the area fall
        // outside 0..1, and before ApplyView has run the result is 0.
        return drawWidth == 0 ? 0f : (x - drawLeft) / drawWidth;
    }

    private float ToNormalY(float y)
    {
        return drawHeight == 0 ? 0f : (y - drawTop) / drawHeight;
    }

    protected override float NormalizedX
    {
        get { return pointerX; }
    }

    protected override float NormalizedY
    {
        get { return pointerY; }
    }

    // The frame loop

    private void OnLoad(object sender, EventArgs e)
    {
        // The context exists now, so blending is enabled, the default blend function is set, and
        // ApplyView can at last set the GL viewport.
        attached = true;
        GL.Enable(All.Blend);
        BeginLines();
        ApplyView();
    }

    private void OnResize(object sender, EventArgs e)
    {
        ApplyView();
    }

    private void OnUpdateFrame(object sender, FrameEventArgs e)
    {
        try
        {
            GameEngine.Instance.ScreenManager.Tick();
        }
        finally
        {
            // Runs in finally, so the newly pressed set is cleared even when Tick throws.
            UpdateInput();
        }
    }

    private void OnRenderFrame(object sender, FrameEventArgs e)
    {
        GameEngine.Instance.ScreenManager.DrawQueue(this);
        // Flush also turns off any clip that SetClip left on.
        Flush();
        view.SwapBuffers();
    }

    // Fit the drawing area to the view: the current display mode's shape, ScalePercent of the screen, centred.
    internal void ApplyView()
    {
        if (view == null || view.Width <= 0 || view.Height <= 0)
        {
            return;
        }
        viewWidth = view.Width;
        viewHeight = view.Height;
        displayModes.SetNative((uint)viewWidth, (uint)viewHeight);
        AspectRatio mode = displayModes.CurrentMode;
        float width = viewWidth;
        float height = viewHeight;
        // A mode with a zero side leaves the whole view as the area.
        if (mode.Width != 0u && mode.Height != 0u)
        {
            float shape = (float)mode.Width / mode.Height;
            // Example: a 1920×1080 view in a 4:3 mode is wider than the mode, so width becomes
            // 1440. At ScalePercent 50 that gives 720×540 at left 600, top 270.
            if (width / height > shape)
            {
                width = height * shape;
            }
            else
            {
                height = width / shape;
            }
        }
        drawWidth = Math.Max(1, (int)(width * scalePercent / 100f));
        drawHeight = Math.Max(1, (int)(height * scalePercent / 100f));
        drawLeft = (viewWidth - drawWidth) / 2;
        drawTop = (viewHeight - drawHeight) / 2;
        if (attached)
        {
            // GL counts y from the bottom, so the top offset is flipped. In the example: 1080 −
            // 270 − 540 = 270.
            GL.Viewport(drawLeft, viewHeight - drawTop - drawHeight, drawWidth, drawHeight);
        }
        Animator.SetUnits(drawWidth, drawHeight);
    }

    // The view rectangle changed: the projection follows it (y grows down).
    internal override void OnValueChanged()
    {
        if (!attached)
        {
            return;
        }
        GL.MatrixMode(All.Projection);
        GL.LoadIdentity();
        // Bounds.Bottom is given as the bottom edge and Bounds.Top as the top edge of the
        // orthographic projection.
        GL.Ortho(Bounds.Left, Bounds.Right, Bounds.Bottom, Bounds.Top, -1f, 1f);
        GL.MatrixMode(All.Modelview);
        GL.LoadIdentity();
    }

    // GL drawing

    protected override void SetColor(Rgba colour)
    {
        // Kept so DrawQuad can make it the current colour again after drawing with a colour array.
        this.colour = colour;
        GL.Color4(colour.Red, colour.Green, colour.Blue, colour.Alpha);
    }

    protected override void BeginLines()
    {
        GL.BlendFunc(All.SrcAlpha, All.OneMinusSrcAlpha);
    }

    protected override void BeginQuads()
    {
        // Additive: the source, weighted by its alpha, is added to what is already drawn.
        GL.BlendFunc(All.SrcAlpha, All.One);
    }

    protected override void BeginTriangles()
    {
        // The source colour is dropped, and what is already drawn is darkened by the source alpha.
        GL.BlendFunc(All.Zero, All.OneMinusSrcAlpha);
    }

    protected override void BeginGlyphs()
    {
        GL.BlendFunc(All.SrcAlpha, All.OneMinusSrcAlpha);
    }

    // Clear the whole view to a colour.
    public override void Submit(Rgb colour)
    {
        // The scissor test is turned off first so the clear reaches the whole view and not just
        // the last clip.
        GL.Disable(All.ScissorTest);
        GL.ClearColor(colour.RedFraction, colour.GreenFraction, colour.BlueFraction, 1f);
        GL.Clear(ClearBufferMask.ColorBufferBit);
    }

    // Draw only inside the rectangle until Flush.
    public override void SetClip(float x, float y, float width, float height)
    {
        IBounds bounds = Bounds;
        if (bounds.Width == 0f || bounds.Height == 0f)
        {
            return;
        }
        // Maps Bounds coordinates to view pixels inside the drawing area. Example: bounds 0..100
        // wide, drawLeft 600, drawWidth 720 and x 50 give left 960.
        int left = drawLeft + (int)((x - bounds.Left) / bounds.Width * drawWidth);
        int top = drawTop + (int)((y - bounds.Top) / bounds.Height * drawHeight);
        int right = drawLeft + (int)((x + width - bounds.Left) / bounds.Width * drawWidth);
        int bottom = drawTop + (int)((y + height - bounds.Top) / bounds.Height * drawHeight);
        GL.Enable(All.ScissorTest);
        // GL scissor boxes start at the bottom-left, so bottom is flipped against viewHeight.
        // Negative sizes are clamped to 0.
        GL.Scissor(left, viewHeight - bottom, Math.Max(0, right - left), Math.Max(0, bottom - top));
    }

    public override void Flush()
    {
        GL.Disable(All.ScissorTest);
        GL.Flush();
    }

    public override void DrawGrid(float x, float y, float width, float height, Alignment alignment, Rgba colour)
    {
        DrawGrid(x, y, width, height, alignment, colour, colour, colour, colour);
    }

    // A filled rectangle shaded between its corner colours.
    public override void DrawGrid(float x, float y, float width, float height, Alignment alignment, Rgba topLeft, Rgba topRight, Rgba bottomLeft, Rgba bottomRight)
    {
        DispatchLayer(alignment);
        // Corners go top-left, top-right, bottom-left, bottom-right; as a triangle strip they make
        // two triangles that cover the rectangle.
        DrawQuad(x, y, x + width, y, x, y + height, x + width, y + height, topLeft, topRight, bottomLeft, bottomRight);
    }

    // A rectangle of one colour, alpha at the top fading out to the bottom.
    public override void DrawStrip(float x, float y, float width, float height, Rgb colour, float alpha)
    {
        Rgba solid = new Rgba(colour, alpha);
        Rgba clear = new Rgba(colour, 0f);
        DispatchLayer(Alignment.Lines);
        DrawQuad(x, y, x + width, y, x, y + height, x + width, y + height, solid, solid, clear, clear);
    }

    // A line from (x1, y1) to (x2, y2), thickness wide.
    public override void DrawRing(float x1, float y1, float x2, float y2, float thickness, Alignment alignment, Rgba colour)
    {
        float dx = x2 - x1;
        float dy = y2 - y1;
        // The corners are offset along the line's normal by half the thickness. Example: (0,0) to
        // (10,0), thickness 4 gives ny 2 and corners (0,−2), (10,−2), (0,2), (10,2).
        float length = (float)Math.Sqrt(dx * dx + dy * dy);
        float nx = 0f;
        float ny = thickness / 2f;
        // At zero length nx stays 0, so all four corners share one x and the quad has no area.
        if (length > 0f)
        {
            nx = -dy / length * thickness / 2f;
            ny = dx / length * thickness / 2f;
        }
        DispatchLayer(alignment);
        DrawQuad(x1 - nx, y1 - ny, x2 - nx, y2 - ny, x1 + nx, y1 + ny, x2 + nx, y2 + ny, colour, colour, colour, colour);
    }

    private void DrawQuad(float x0, float y0, float x1, float y1, float x2, float y2, float x3, float y3, Rgba c0, Rgba c1, Rgba c2, Rgba c3)
    {
        quad[0] = x0;
        quad[1] = y0;
        quad[2] = x1;
        quad[3] = y1;
        quad[4] = x2;
        quad[5] = y2;
        quad[6] = x3;
        quad[7] = y3;
        SetQuadColour(0, c0);
        SetQuadColour(1, c1);
        SetQuadColour(2, c2);
        SetQuadColour(3, c3);
        // Quads are untextured, so any texture left enabled by other drawing is turned off first.
        GL.Disable(All.Texture2D);
        GL.VertexPointer(2, All.Float, 0, quad);
        GL.EnableClientState(All.VertexArray);
        GL.ColorPointer(4, All.UnsignedByte, 0, quadColours);
        GL.EnableClientState(All.ColorArray);
        GL.DrawArrays(All.TriangleStrip, 0, 4);
        // The vertex array stays enabled; only the colour array is turned off. The current colour
        // is then set back to the one from SetColor so later drawing does not use a leftover
        // per-vertex colour.
        GL.DisableClientState(All.ColorArray);
        GL.Color4(colour.Red, colour.Green, colour.Blue, colour.Alpha);
        GlErrorChecker.CheckErrors();
    }

    private void SetQuadColour(int corner, Rgba c)
    {
        quadColours[corner * 4] = c.Red;
        quadColours[corner * 4 + 1] = c.Green;
        quadColours[corner * 4 + 2] = c.Blue;
        quadColours[corner * 4 + 3] = c.Alpha;
    }
}
