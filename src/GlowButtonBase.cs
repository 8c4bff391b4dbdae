/// <summary>
/// Shared base for these menu screens. It centres the screen, sets a top margin based on screen
/// size, and draws an animated backdrop behind it. Each update advances a Glimmer phase, and each
/// late update steps the shared ParticleEmitter; while the screen is active it also spawns one dust
/// particle. DrawBackground paints the running game session or plain black, then the backdrop. The
/// backdrop's strength is a percentage that scales its colours' alpha and the title sprite's size.
/// </summary>
internal abstract class GlowButtonBase : WidgetContainer {
    private Glimmer glimmer = new Glimmer();
    public override float DefaultFadeSpeed {
        get {
            return 0.75f;
        }
    }
    public override float PressScale {
        get {
            return 0.5f;
        }
    }
    public GlowButtonBase() : base(SkinLayout.Instance) {
        Anchor = WidgetContainer.AnchorFlags.CenterBoth;
        if (GameEngine.Instance.Settings.IsLargeScreen) {
            // MarginTop also sets the title sprite's height and the dust strip, so changing it
            // moves the drawn layout too.
            MarginTop = 50f;
        } else {
            MarginTop = 40f;
        }
    }
    public override void OnUpdating() {
        glimmer.Phase += 1f;
    }
    public override void OnLateUpdate() {
        ComponentHub.Instance.ParticleEmitter.UpdateParticles();
        IBounds viewport = GameEngine.Instance.Game.Bounds;
        if (IsActive) {
            // The strip starts 0.375 of the margin below the viewport top and is 0.25 of the
            // margin tall; with MarginTop 40 that spans 15 to 25.
            ComponentHub.Instance.ParticleEmitter.SpawnDust(viewport.Left, viewport.Top + MarginTop * 0.375f, viewport.Width, MarginTop * 0.25f);
        }
    }
    public override void DrawBackground(ISpriteBatch cam) {
        if (GameSession.Instance.IsRunning) {
            GameSession.Instance.Draw(cam, false);
        } else {
            cam.Submit(new Rgb(0f, 0f, 0f));
        }
        // The backdrop is drawn at full strength unless the current screen is not a
        // WidgetContainer; in that case it follows the transition percentage.
        float augment = 100f;
        if (!(CurrentScreen is WidgetContainer)) {
            augment = TransitionPercent;
        }
        DrawBackdrop(cam, augment, IsActive);
    }
    public override void DrawFrame(ISpriteBatch cam, float l, float t, float w, float h) {
        if (TransitionPercent != 100f && PreviousScreen != null && !(PreviousScreen is WidgetContainer)) {
            DrawBackdrop(cam, TransitionPercent, IsActive);
        }
    }
    private void DrawBackdrop(ISpriteBatch cam, float augment, bool drawStars) {
        IBounds bounds = cam.Bounds;
        Rgba background = new Rgba((byte)4, (byte)12, (byte)12, (byte)200).ScaleAlphaPercent(augment);
        Rgba edgeClear = new Rgba((byte)0, (byte)16, (byte)16, (byte)0).ScaleAlphaPercent(augment);
        Rgba edgeDim = new Rgba((byte)0, (byte)8, (byte)8, (byte)0).ScaleAlphaPercent(augment);
        Rgba glowBright = new Rgba((byte)32, (byte)128, (byte)128, (byte)208).ScaleAlphaPercent(augment);
        Rgba glowDim = new Rgba((byte)16, (byte)64, (byte)64, (byte)208).ScaleAlphaPercent(augment);
        cam.Submit(background);
        float bandHeight = bounds.Height * 0.1f;
        cam.DrawGrid(bounds.Left, bounds.Bottom - bandHeight, bounds.Width, bandHeight, Alignment.BlendSrc1Src, edgeClear, edgeDim, glowBright, glowDim);
        cam.DrawGrid(bounds.Left, bounds.Top, bounds.Width, bandHeight, Alignment.BlendSrc1Src, glowDim, glowBright, edgeDim, edgeClear);
        if (drawStars) {
            ComponentHub.Instance.ParticleEmitter.DrawSparks(cam, augment / 100f);
        }
        ComponentHub.Instance.ParticleEmitter.DrawDust(cam, augment / 100f);
        float fade = augment * 0.01f;
        float pulseX = 1f + 0.004f * glimmer.Oscillate(0f, 1f) * fade;
        float pulseY = 1f + 0.002f * glimmer.Oscillate(0f, 1f) * fade;
        float flicker = 0.85f + 0.15f * glimmer.Oscillate(0f, 1f);
        // At fade 1 the sprite's scale factors are 0.65 and 0.5; at fade 0 they are 2.6 and 4, so
        // the sprite shrinks toward its resting size as the backdrop fades in.
        float scaleX = 0.65f * (4f - 3f * fade) * pulseX;
        float scaleY = 0.5f * (8f - 7f * fade) * pulseY;
        cam.DrawLabel(1u, 0u, 0f, cam.Bounds.Top + MarginTop * 0.5f, 0f, MarginTop / GameEngine.Instance.GameInterface.GetSpriteHeight(1u, 0u) * scaleX, MarginTop / GameEngine.Instance.GameInterface.GetSpriteHeight(1u, 0u) * scaleY, Alignment.BlendSrc1Src, new Rgba(1f, 1f, 1f, 0.6f * fade * flicker));
        cam.DrawLabel(1u, 1u, 0f, cam.Bounds.Top + MarginTop * 0.5f, 0f, MarginTop / GameEngine.Instance.GameInterface.GetSpriteHeight(1u, 0u) * scaleX, MarginTop / GameEngine.Instance.GameInterface.GetSpriteHeight(1u, 0u) * scaleY, Alignment.BlendSrc0, new Rgba(1f, 1f, 1f, 0.65f * fade));
    }
}
