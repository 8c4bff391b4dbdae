/// <summary>
/// One instance of this class can hold any phases.
/// </summary>
internal class TurnQueue : ITextPrinter
{
    /// <summary>
    /// Currently active gel phase
    /// </summary>
    private GameScreen current;

    /// <summary>
    /// previous active phase not null and no fader is called
    /// </summary>
    private GameScreen previous;

    /// <summary>
    /// Current opacity in percent
    /// </summary>
    private float opacity;

    /// <summary>
    /// Opacity in percent which gets added each loop
    /// </summary>
    private float opacityStep;

    /// <summary>
    /// Part of the fade in percent that is delayed for the new phase
    /// </summary>
    private float fadeDelay;

    /// <summary>
    /// Jump to phase a with a fader (opacity factor)
    /// </summary>
    /// <param name="screen">new phase, which shall be become active</param>
    /// <param name="fadeSeconds">Fader factor (opacity factor) Set to 0 to disable effect, Set to 1 effect takes one second, Set to 10 effect takes 10 seconds</param>
    /// <param name="delay">Part of the fade in percent that is delayed for the new phase</param>
    /// <param name="skipReset">If true, new phase will not be resetted</param>
    public void SwitchTo(GameScreen screen, float fadeSeconds, float delay, bool skipReset = false)
    {
        // Nothing to do
        if (screen == this.current)
        {
            return;
        }

        // A non-overlay screen always starts with the game loop running. Once the fade completes,
        // the loop is paused only if the new screen is an overlay.
        if (!screen.IsOverlay)
        {
            GameEngine.Instance.GameLoop.IsPaused = false;
        }

        // The game is cleared and the new screen entered before current changes, so OnEnter still
        // sees the old screen as current.
        GameEngine.Instance.Game.Clear();

        // reset new phase
        if (!skipReset)
        {
            screen.OnEnter();
        }

        this.previous = current;
        this.current = screen;
        this.fadeDelay = delay;

        if (fadeSeconds == 0.0f)
        {
            this.opacity = 100;
        }
        else
        {
            // The step is per Tick, assuming 60 ticks a second. For example, 0.5 seconds gives
            // 100/30 ≈ 3.33 per tick, reaching 100 after 30 ticks. A negative time gives a
            // negative step, and anything under 1/60 second gives more than 100; both are caught
            // below.
            this.opacityStep = (100.0f / (fadeSeconds * 60.0f));
            this.opacity = this.opacityStep;

            // Not allowed when timing is over limit: disable fading
            if ((opacity <= 0) || (opacity > 100))
            {
                this.opacityStep = 0;
                this.opacity = 100;
            }
        }

        // With no fade running, the pause state is settled here. Otherwise Tick settles it once
        // opacity reaches 100.
        if (this.opacity >= 100)
        {
            GameEngine.Instance.GameLoop.IsPaused = screen.IsOverlay;
        }
    }

    /// <summary>
    /// Currently active gel phase
    /// </summary>
    public GameScreen Current
    {
        get
        {
            return this.current;
        }
    }

    /// <summary>
    /// Testing current active  process
    /// </summary>
    /// <param name="screen">gel phase</param>
    /// <returns>true if phase is active</returns>
    public bool IsActive(GameScreen screen)
    {
        return screen == this.current;
    }

    /// <summary>
    /// Returns the last active gel phase
    /// </summary>
    /// <param name="screen">phase that has to be the active one</param>
    /// <returns>Last phase (not ative in this instance)</returns>
    public GameScreen GetPrevious(GameScreen screen)
    {
        if (screen == this.current)
        {
            return previous;
        }

        return null;
    }

    /// <summary>
    /// Fader opacity factor between last phase and current phase in percent.
    /// Always 0 until the delayed part of the fade has passed.
    /// </summary>
    public float GetTransitionPercent(GameScreen screen)
    {
        // A delay outside (0, 100] means no delay, so the raw opacity is returned.
        if ((fadeDelay <= 0) || (fadeDelay > 100))
        {
            return GetOpacity(screen);
        }

        const float Full = 100.0f;
        float start = (Full - fadeDelay);

        if (GetOpacity(screen) < start)
        {
            return 0;
        }

        // Rescales the last delay percent of the fade to 0..100. For example, with delay 40 the
        // start is 60: opacity 80 gives 20 / 0.4 = 50, and opacity 100 gives 100.
        return (GetOpacity(screen) - start) / (fadeDelay / Full);
    }

    /// <summary>
    /// Is there an effect to fade the current process
    /// </summary>
    public bool IsFading
    {
        get
        {
            return (opacity < 100);
        }
    }

    /// <summary>
    /// Opacity of current process view in float format 100
    /// </summary>
    private float GetOpacity(GameScreen screen)
    {
        // The incoming screen fades in unless the outgoing one is transparent. Any other screen
        // fades out as the inverse unless the current screen is transparent; in both exceptions
        // the value stays at 100.
        if (screen == this.current)
        {
            if ((previous != null) && (previous.IsTransparent))
            {
                return 100;
            }

            return opacity;
        }

        if (current.IsTransparent)
        {
            return 100;
        }

        return (100 - opacity);
    }

   /// <summary>
   /// Update stepping in process fading logic.
   /// </summary>
    public void Tick()
    {

        using (new ScopedTrace(StringTable.Get(3734), StringTable.Get(3714), ""))
        {
            if (current == null)
            {
                // With no screen, nothing ticks at all, not even the game loop.
                return;
            }

            if (opacity < 100)
            {
                // A zero or negative step would never finish, so the fade jumps straight to 100.
                if (opacityStep <= 0)
                {
                    opacity = 100;
                }
                else
                {
                    opacity += opacityStep;

                    if (opacity > 100)
                    {
                        opacity = 100;
                    }
                }

                if (opacity >= 100)
                {
                    GameEngine.Instance.GameLoop.IsPaused = current.IsOverlay;
                }
            }

            if (opacity < 100)
            {
                // While the fade is running, the outgoing screen gets OnFocus on every tick.
                var last = GetPrevious(current);

                if (last != null)
                {
                    last.OnFocus();
                }
            }

            // The game loop ticks and the message is posted before the current screen updates.
            GameEngine.Instance.GameLoop.Tick();

            GameEngine.Instance.PostMessage(this);

            using (new ScopedTrace(current.TypeName, StringTable.Get(3714), ""))
            {
                current.OnUpdate();
            }

            GameEngine.Instance.RefreshHost();
        }
    }

    /// <summary>
    /// Pauses the currently active phase
    /// </summary>
    public void Pause()
    {
        if (this.current == null)
        {
            return;
        }

        this.current.OnPause();
    }

    /// <summary>
    /// Renderer in current process
    /// </summary>
    public void DrawQueue(ISpriteBatch batch)
    {
        using (new ScopedTrace(StringTable.Get(3734), StringTable.Get(10539), ""))
        {
            if (this.current == null)
            {
                return;
            }

            batch.Flush();

            using (new ScopedTrace(current.TypeName, StringTable.Get(10539), ""))
            {
                current.OnDraw(batch);
            }

            if (ScopeTimings.Instance.IsVisible && !GameEngine.Instance.IsPrimaryView)
            {
                var game = GameEngine.Instance.Game;

                // The dark copy is drawn first and slightly offset, so it shows as a shadow behind
                // the light copy drawn next.
                batch.DrawWrappedText(GameEngine.Instance.Width, (game.Bounds.Height * 0.035f), (game.Bounds.Left + (game.Bounds.Width * 0.0225f)), (game.Bounds.Top + (game.Bounds.Height * 0.025f)), game.Bounds.Width, game.Bounds.Height, ScopeTimings.Instance.Message, SpriteFlags.None, Alignment.Left, new Rgba(0x40, 0x40, 0x40, 0xff), false, null);
                batch.DrawWrappedText(GameEngine.Instance.Width, (game.Bounds.Height * 0.035f), (game.Bounds.Left + (game.Bounds.Width * 0.02f)), (game.Bounds.Top + (game.Bounds.Height * 0.02f)), game.Bounds.Width, game.Bounds.Height, ScopeTimings.Instance.Message, SpriteFlags.None, Alignment.Left, new Rgba(0xC0, 0xC0, 0xC0, 0xff), false, null);
            }

            if (current.IsBlocking)
            {
                GameEngine.Instance.GameLoop.Begin();
            }
        }
    }

    /// <summary>
    /// Current process can stop event hancling
    /// </summary>
    public bool CanAct
    {
        get
        {
            if (this.current == null)
            {
                return false;
            }

            return this.current.IsBlocking;
        }
    }

    /// <summary>
    /// Event
    /// </summary>
    public void OnButtonDown(ButtonCode button)
    {
        using (new ScopedTrace(StringTable.Get(3734), StringTable.Get(3723), button.ToString()))
        {
            if (this.current == null)
            {
                return;
            }

            // Input is dropped for the whole fade, and is also dropped with no current screen.
            if (this.IsFading)
            {
                return;
            }

            this.current.OnButtonDown(button);
        }
    }

        /// <summary>
    /// Event
    /// </summary>
    public void OnButtonUp(ButtonCode button)
    {
        using (new ScopedTrace(StringTable.Get(3734), StringTable.Get(3748), button.ToString()))
        {
            if (this.current == null)
            {
                return;
            }

            if (this.IsFading)
            {
                return;
            }

            // Back on release always toggles the console and never reaches the screen. Back on
            // press is still forwarded by OnButtonDown.
            if (button == ButtonCode.Back)
            {
                GameEngine.Instance.ToggleConsole();
                return;
            }

            this.current.OnButtonUp(button);
        }
    }

    /// <summary>
    /// Event text input
    /// </summary>
    public void WriteChar(char character)
    {
        using (new ScopedTrace(StringTable.Get(3734), StringTable.Get(3794), ""))
        {
            if (this.current == null)
            {
                return;
            }

            if (this.IsFading)
            {
                return;
            }

            this.current.WriteChar(character);
        }
    }

    /// <summary>
    /// Event (net)
    /// </summary>
    public void OnPrimaryTouchDown(uint id, TouchState state)
    {
        using (new ScopedTrace(StringTable.Get(3734), StringTable.Get(3782), id.ToString()))
        {
            if (current == null)
            {
                return;
            }

            if (this.IsFading)
            {
                return;
            }

            this.current.OnPrimaryTouchDown(id, state);
        }
    }

    /// <summary>
    /// Event (net)
    /// </summary>
    public void OnPrimaryTouchUp(uint id, TouchState state)
    {
        using (new ScopedTrace(StringTable.Get(3734), StringTable.Get(3784), id.ToString()))
        {
            if (this.current == null)
            {
                return;
            }

            if (this.IsFading)
            {
                return;
            }

            this.current.OnPrimaryTouchUp(id, state);
        }
    }

    /// <summary>
    /// Event (net)
    /// </summary>
    public void OnSecondaryTouchUp(uint id, TouchState state)
    {
        using (new ScopedTrace(StringTable.Get(3734), StringTable.Get(3838), id.ToString()))
        {
            if (this.current == null)
            {
                return;
            }

            if (this.IsFading)
            {
                return;
            }

            this.current.OnSecondaryTouchUp(id, state);
        }
    }

    /// <summary>
    /// Event (net)
    /// </summary>
    public void OnSecondaryTouchDown(uint id, TouchState state)
    {
        using (new ScopedTrace(StringTable.Get(3734), StringTable.Get(3820), id.ToString()))
        {
            if (this.current == null)
            {
                return;
            }

            if (this.IsFading)
            {
                return;
            }

            this.current.OnSecondaryTouchDown(id, state);
        }
    }
}
