/// <summary>
/// Runs the overlay results menu. OnEnter builds the header, the buttons, optional rows chosen by
/// settings, two confirmation dialogs and a docked toolbar menu, and each OnShowing and OnShown
/// then refreshes enabled state, completion statistics, header text and focus. DrawForeground
/// paints the completion percentage tinted from a colour gradient, plus three spinning medals with
/// their completion labels, placed using ContentOffset, ColumnSpan and MedalColumn. OnSelected
/// routes button picks to screen pushes, transitions or session actions, while the end and restore
/// entries first raise a dialog whose answer comes back through OnDialogResult.
/// </summary>
internal class ResultsScreen : GlowButtonBase
{
    private ResultsScreen.OptionsMenu optionsMenu;
    private LabelElement headerLabel;
    private ScalableWidget endButton;
    private ScalableWidget connectButton;
    private ScalableWidget hornButton;
    private ScalableWidget startButton;
    private ScalableWidget resumeButton;
    private ScalableWidget throttleButton;
    private ScalableWidget restoreButton;
    /// <summary>
    /// Confirmation dialogs created in OnEnter; OnDialogResult tells them apart by reference, so
    /// each action needs its own instance.
    /// </summary>
    private Binding restoreDialog;
    private Binding quitDialog;
    private const float MedalSize = 16f;
    private const float RowSpacing = 20f;
    /// <summary>
    /// Batch used only for the medals: on each frame DrawForeground begins it, draws the three
    /// medals and ends it into the frame's batch.
    /// </summary>
    private SpriteBatch medalBatch = new SpriteBatch(StringTable.Get(2858), 60u, true);
    /// <summary>
    /// Refreshed in every OnShowing, so the percentage and medal texts drawn afterwards reflect the
    /// state at the time the screen appeared.
    /// </summary>
    private RetroRatRace.GameWorld.CompletionStatistics statistics = new RetroRatRace.GameWorld.CompletionStatistics();
    /// <summary>
    /// Colour stops keyed by completion fraction from 0 to 1; SortedList keeps them in ascending
    /// key order for SampleGradient.
    /// </summary>
    private System.Collections.Generic.SortedList<float, FloatColor> progressGradient = new System.Collections.Generic.SortedList<float, FloatColor>();

    public ResultsScreen()
    {
    }

    public override bool IsOverlay
    {
        get
        {
            return true;
        }
    }

    public override void OnEnter()
    {
        base.OnEnter();
        optionsMenu = new ResultsScreen.OptionsMenu(this);
        SetOwner(optionsMenu);
        headerLabel = new LabelElement(SkinLayout.Instance);
        AddChild(headerLabel, true);
        endButton = new ScalableWidget(SkinLayout.Instance.ListPanelStyle);
        AddChild(endButton, true);
        AddChild(new Divider(SkinLayout.Instance, 3f), true);
        startButton = new ScalableWidget(SkinLayout.Instance);
        startButton.SetTextId(33u);
        AddChild(startButton, true);
        resumeButton = new ScalableWidget(SkinLayout.Instance);
        resumeButton.SetTextId(34u);
        AddChild(resumeButton, true);
        AddChild(new Divider(SkinLayout.Instance, 1.5f), true);
        throttleButton = new ScalableWidget(SkinLayout.Instance);
        throttleButton.SetTextId(35u);
        AddChild(throttleButton, true);
        // Without HasExitButton, restoreButton stays null, so its OnSelected branch never matches
        // a created widget.
        if (GameEngine.Instance.Settings.HasExitButton)
        {
            AddChild(new Divider(SkinLayout.Instance, 1.5f), true);
            restoreButton = new ScalableWidget(SkinLayout.Instance.ListPanelStyle);
            restoreButton.SetTextId(36u);
            AddChild(restoreButton, true);
        }
        // connectButton and hornButton are created together here or not at all, which OnShowing
        // relies on when it copies one's visibility to the other.
        if (GameEngine.Instance.Settings.ShowExtraOptions)
        {
            AddChild(new Divider(SkinLayout.Instance, 1.5f), true);
            connectButton = new ScalableWidget(SkinLayout.Instance.WidePanelStyle);
            connectButton.SetTextId(31u);
            AddChild(connectButton, true);
            AddChild(new Divider(SkinLayout.Instance, 0.5f), true);
            hornButton = new ScalableWidget(SkinLayout.Instance.ListPanelStyle);
            hornButton.SetTextId(32u);
            AddChild(hornButton, true);
        }
        restoreDialog = new Binding(SkinLayout.Instance);
        quitDialog = new Binding(SkinLayout.Instance);
        // The gradient field outlives a single OnEnter, and SortedList.Add throws on a duplicate
        // key, so the stops are added only the first time.
        if (progressGradient.Count == 0)
        {
            progressGradient.Add(0f, new FloatColor((byte)128, (byte)128, (byte)128, (byte)128));
            progressGradient.Add(0.33f, new FloatColor((byte)224, (byte)144, (byte)64, (byte)170));
            progressGradient.Add(0.66f, new FloatColor((byte)224, (byte)224, (byte)255, (byte)212));
            progressGradient.Add(1f, new FloatColor((byte)255, (byte)255, (byte)128, (byte)255));
        }
    }

    public override void OnShowing()
    {
        // Resume is usable only while a session runs; OnShown reads this flag to choose which
        // button gets focus.
        resumeButton.IsEnabled = GameSession.Instance.IsRunning;
        ComponentHub.Instance.ParticleEmitter.ClearParticles(!(CurrentScreen is WidgetContainer));
        statistics.Refresh();
        if (connectButton != null) {
            connectButton.IsVisible = !GameEngine.Instance.InputState.IsConnected;
        }
        // Both null checks cover the case where ShowExtraOptions was off; the horn entry is shown
        // exactly when the connect entry is, which is only while input is not connected.
        if (hornButton != null) {
            hornButton.IsVisible = connectButton.IsVisible;
        }
    }

    public override void OnShown()
    {
        GameEngine.Instance.Audio.SwitchMusic(0u, 100f, 2f, false);
        headerLabel.SetTextId(28u);
        // The header is text id 28 followed by the current profile name, rebuilt on every OnShown
        // so that a profile change is picked up.
        headerLabel.AppendText(GameEngine.Instance.Profiles.ProfileName);
        endButton.SetTextId(29u);
        if (resumeButton.IsEnabled)
        {
            SetFocus(resumeButton, false);
            return;
        }
        SetFocus(startButton, false);
    }

    public override void DrawForeground(ISpriteBatch batch, float left, float top, float width, float height)
    {
        IBounds bounds = batch.Bounds;
        Rgba percentColor;
        Rgba unitColor;
        float cursor, span, fontSize;
        System.Text.StringBuilder sample;
        float percentWidth;
        // Picks the tint for the completion fraction from the stops set in OnEnter; a fraction of
        // 0.5, for instance, lies between the 0.33 and 0.66 stops.
        Rgba gradientColor = FloatColor.SampleGradient(progressGradient, statistics.PercentageCompleteDecimal);
        // Percentage and unit share this colour, whose alpha follows TransitionFraction, so the
        // text fades in with the screen transition.
        percentColor = gradientColor.ScaleAlpha(TransitionFraction * 0.9f);
        unitColor = percentColor;
        cursor = ContentOffset;
        span = ColumnSpan;
        // The font shrinks as the transition completes: with a 600-pixel-high area it is 78 at
        // TransitionFraction 0 and 66 at 1.
        fontSize = bounds.Height * (0.13f - 0.02f * TransitionFraction);
        // The percentage column width comes from measuring a fixed sample string rather than the
        // actual value, so the unit text drawn after it, at 40 percent of the font size, lands in
        // the same place whatever digits are shown.
        sample = new System.Text.StringBuilder(StringTable.Get(2895));
        percentWidth = batch.MeasureTextWidth(3u, fontSize, sample);
        batch.DrawWrappedText(3u, fontSize, bounds.Left, cursor, span, percentWidth, statistics.PercentageCompleteText, SpriteFlags.Shadow, Alignment.Left, percentColor, false, default(System.Nullable<float>));
        cursor += percentWidth;
        batch.DrawWrapped(3u, fontSize * 0.4f, bounds.Left, cursor, span, 1000f, 41u, SpriteFlags.Shadow, Alignment.Left, unitColor, default(System.Nullable<float>));
        Rgba labelColor = new Rgba(1f, 1f, 1f, TransitionFraction * 0.5f);
        float medalX = MedalColumn;
        float medalY = ContentOffset;
        float labelSize = bounds.Height * 0.04f;
        // Three medals are stacked RowSpacing apart, each spinning with its own period in frames
        // (120, 118, 116) and starting angle, with slightly lower opacity down the column.
        medalBatch.Begin(6u, Alignment.Center);
        GameSession.Instance.Renderer.DrawMedal(medalBatch, medalX, medalY, MedalSize, MedalSize, 0f, SpinAngle(30f, 120L), TransitionFraction * 0.9f, RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal.Bronze, false);
        medalY += RowSpacing;
        GameSession.Instance.Renderer.DrawMedal(medalBatch, medalX, medalY, MedalSize, MedalSize, 0f, SpinAngle(60f, 118L), TransitionFraction * 0.85f, RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal.Silver, false);
        medalY += RowSpacing;
        GameSession.Instance.Renderer.DrawMedal(medalBatch, medalX, medalY, MedalSize, MedalSize, 0f, SpinAngle(0f, 116L), TransitionFraction * 0.8f, RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal.Gold, false);
        medalBatch.End(batch);
        // Labels sit RowSpacing to the right of the medal column on the same rows, in a box three
        // label-heights wide and MedalSize tall, fitted and centred.
        medalX = MedalColumn + RowSpacing;
        medalY = ContentOffset;
        float labelWidth = labelSize * 3f;
        batch.DrawWrappedText(3u, labelSize, medalX, medalY, labelWidth, MedalSize, statistics.BronzeCompleteText, SpriteFlags.Outline | SpriteFlags.Fit, Alignment.Center, labelColor, false, default(System.Nullable<float>));
        medalY += RowSpacing;
        batch.DrawWrappedText(3u, labelSize, medalX, medalY, labelWidth, MedalSize, statistics.SilverCompleteText, SpriteFlags.Outline | SpriteFlags.Fit, Alignment.Center, labelColor, false, default(System.Nullable<float>));
        medalY += RowSpacing;
        batch.DrawWrappedText(3u, labelSize, medalX, medalY, labelWidth, MedalSize, statistics.GoldCompleteText, SpriteFlags.Outline | SpriteFlags.Fit, Alignment.Center, labelColor, false, default(System.Nullable<float>));
    }

    /// <summary>
    /// Vertical start of the drawn content: this screen's resolved Y plus the header's offset and
    /// one and a half header heights, so drawing begins below the header.
    /// </summary>
    private float ContentOffset
    {
        get
        {
            return ResolvedY + headerLabel.OffsetY + headerLabel.Height * 1.5f;
        }
    }

    /// <summary>
    /// Half of what remains of the game width after subtracting half its height; for a 1280 by 720
    /// area that is (1280 - 360) / 2 = 460.
    /// </summary>
    private float ColumnSpan
    {
        get
        {
            return (GameEngine.Instance.Game.Bounds.Width - GameEngine.Instance.Game.Bounds.Height * 0.5f) * 0.5f;
        }
    }

    /// <summary>
    /// Horizontal position of the medals, half a column span in from the right edge, less 20; with
    /// Right at 1280 and the span above, 1280 - 230 - 20 = 1030.
    /// </summary>
    private float MedalColumn
    {
        get
        {
            return GameEngine.Instance.Game.Bounds.Right - ColumnSpan * 0.5f - 20f;
        }
    }

    /// <summary>
    /// Adds a rotation that completes one full turn every period frames: at frame 250 with period
    /// 120 the phase is 10, giving baseAngle + 30 degrees. A zero period returns baseAngle
    /// unchanged, which also avoids a modulo by zero.
    /// </summary>
    private float SpinAngle(float baseAngle, long period)
    {
        if (period == 0L)
        {
            return baseAngle;
        }
        long phase = GameEngine.Instance.FrameNumber % period;
        return baseAngle + (float)phase / (float)period * 360f;
    }

    public override void OnSelected(ChildWidget selected)
    {
        // Ending a running session asks for confirmation through quitDialog and waits for
        // OnDialogResult; with nothing running, the session ends at once.
        if (selected == endButton)
        {
            if (GameSession.Instance.IsRunning)
            {
                quitDialog.ShowConfirm(this, 30u, 2u, 3u);
                return;
            }
            EndSession();
        }
        if (selected == connectButton)
        {
            GameEngine.Instance.InputState.Connect();
        }
        if (selected == hornButton)
        {
            PushScreen(ComponentHub.Instance.CreateProfileScreen, false);
        }
        // Starts the first level fresh, then transitions to StartStopScreen at half the default
        // fade speed, the same transition Activate uses for resuming.
        if (selected == startButton)
        {
            GameSession.Instance.StartLevel(true, Level.LevelId.First, StringTable.Get(10451), "");
            TransitionTo(ComponentHub.Instance.StartStopScreen, DefaultFadeSpeed / 2f, 100f, false);
        }
        if (selected == resumeButton)
        {
            Activate();
        }
        if (selected == throttleButton)
        {
            PushScreen(ComponentHub.Instance.ExtraMenu, false);
        }
        // Restoring also goes through a confirmation; on its result, OnDialogResult calls
        // GameEngine.Resume.
        if (selected == restoreButton)
        {
            restoreDialog.ShowConfirm(this, 39u, 2u, 3u);
        }
    }

    public override void OnDialogResult(Binding dialog)
    {
        if (dialog == restoreDialog)
        {
            GameEngine.Instance.Resume();
        }
        if (dialog == quitDialog)
        {
            EndSession();
            return;
        }
    }

    /// <summary>
    /// Acts only while a session is running; otherwise selecting resume or activating this screen
    /// does nothing.
    /// </summary>
    public override void Activate()
    {
        if (GameSession.Instance.IsRunning)
        {
            TransitionTo(ComponentHub.Instance.StartStopScreen, DefaultFadeSpeed / 2f, 100f, false);
        }
    }

    /// <summary>
    /// Ends the session and hands over to the save slot menu, whose slot list is refreshed for the
    /// current profile after the push.
    /// </summary>
    private void EndSession()
    {
        resumeButton.IsEnabled = false;
        GameSession.Instance.Stop();
        PushScreen(ComponentHub.Instance.SaveSlotMenu, false);
        ComponentHub.Instance.SaveSlotMenu.RefreshSlots(GameEngine.Instance.Profiles.ProfileName);
    }

    public void OnPlayPressed()
    {
        if (TryAdvance())
        {
            TransitionTo(ComponentHub.Instance.FirstMapEditor, DefaultFadeSpeed, 0f, false);
        }
    }

    public void OnSkipPressed()
    {
        if (TryAdvance())
        {
            TransitionTo(ComponentHub.Instance.SecondMapEditor, DefaultFadeSpeed, 0f, false);
        }
    }

    private bool TryAdvance()
    {
        GameEngine.Instance.Log.LogWarning("");
        GameEngine.Instance.Log.LogWarning(StringTable.Get(2890));
        return false;
    }

    /// <summary>
    /// Docked toolbar panels shown alongside the results menu: an optional top panel, a bottom-left
    /// panel, a console panel and a bottom-right panel, built in Initialize and handled in
    /// OnEngaged.
    /// </summary>
    private class OptionsMenu : ComponentAdapter
    {
        private PanelLayout.EmptyPanel topPanel;
        private ControlBase leaderboardButton;
        private ControlBase achievementsButton;
        private PanelLayout.EmptyPanel bottomLeftPanel;
        private ControlBase gaugeButton;
        private PanelLayout.EmptyPanel bottomRightPanel;
        private ControlBase moreGamesButton;
        private SimpleEngineDotNet.Forms.GameForms.ConsoleButtonPanel consolePanel;

        public OptionsMenu(WidgetContainer owner) : base(owner)
        {
        }

        public override uint ClipMask
        {
            get
            {
                return 4u;
            }
        }

        public override void Initialize()
        {
            // With the top toolbar enabled, both bottom panels are shifted by 17.5 percent of the
            // game height, for example 126 on a 720-high area; otherwise their offset is 0.
            float toolbarOffset = 0f;
            if (GameEngine.Instance.Settings.UseTopToolbar)
            {
                toolbarOffset = GameEngine.Instance.Game.Bounds.Height * 0.17500001f;
            }
            float offset;
            // The leaderboard and achievements icons go either into the top panel or into the
            // bottom-left panel ahead of the gauge, so exactly one of the two branches creates
            // them.
            if (GameEngine.Instance.Settings.UseTopToolbar)
            {
                topPanel = new PanelLayout.EmptyPanel(DockedRegion.DockSide.Near, DockedRegion.DockAlignment.End);
                AddPanel(topPanel);
                offset = PanelLayout.Gap;
                leaderboardButton = new ToolbarIcons.SpriteIconButton(offset, PanelLayout.Gap, 43u, 1u);
                topPanel.AddItem(leaderboardButton);
                offset += IconSpacing;
                achievementsButton = new ToolbarIcons.SpriteIconButton(offset, PanelLayout.Gap, 44u, 0u);
                topPanel.AddItem(achievementsButton);
                offset += IconSpacing;
                // The width drops the leading gap: two icons give Gap + 2 * IconSpacing, minus
                // Gap, which leaves 2 * IconSpacing.
                topPanel.Width = offset - PanelLayout.Gap;
            }
            bottomLeftPanel = new PanelLayout.EmptyPanel(DockedRegion.DockSide.Far, DockedRegion.DockAlignment.Start);
            AddPanel(bottomLeftPanel);
            offset = PanelLayout.Gap;
            if (!GameEngine.Instance.Settings.UseTopToolbar)
            {
                leaderboardButton = new ToolbarIcons.SpriteIconButton(offset, PanelLayout.Gap, 43u, 1u);
                bottomLeftPanel.AddItem(leaderboardButton);
                offset += IconSpacing;
                achievementsButton = new ToolbarIcons.SpriteIconButton(offset, PanelLayout.Gap, 44u, 0u);
                bottomLeftPanel.AddItem(achievementsButton);
                offset += IconSpacing;
            }
            gaugeButton = new ToolbarIcons.CountedIconButton(offset, PanelLayout.Gap, 45u);
            bottomLeftPanel.AddItem(gaugeButton);
            // The bottom-left width keeps the leading gap and adds two gaps after the gauge; with
            // the icons in this panel it is Gap + 2 * IconSpacing + gauge width + 2 * Gap.
            offset += gaugeButton.Width + PanelLayout.Gap * 2f;
            bottomLeftPanel.Width = offset;
            consolePanel = new SimpleEngineDotNet.Forms.GameForms.ConsoleButtonPanel(PanelLayout.NarrowSize, 42u, 2u);
            AddPanel(consolePanel);
            bottomLeftPanel.Offset = toolbarOffset;
            bottomRightPanel = new PanelLayout.EmptyPanel(DockedRegion.DockSide.Far, DockedRegion.DockAlignment.End);
            AddPanel(bottomRightPanel);
            offset = PanelLayout.Gap;
            moreGamesButton = new ToolbarIcons.CountedIconButton(offset, PanelLayout.Gap, 46u);
            bottomRightPanel.AddItem(moreGamesButton);
            offset += moreGamesButton.Width + PanelLayout.Gap * 2f;
            bottomRightPanel.Width = offset - PanelLayout.Gap;
            bottomRightPanel.Offset = toolbarOffset;
        }

        /// <summary>
        /// Advance per icon: one narrow icon plus a gap on each side.
        /// </summary>
        private float IconSpacing
        {
            get
            {
                return PanelLayout.NarrowSize + PanelLayout.Gap * 2f;
            }
        }

        public override void OnActivityChanged(bool active)
        {
            base.OnActivityChanged(active);
        }

        public override void OnEngaged(Widget engaged)
        {
            // The console check does not return, so the remaining checks still run, though none
            // can match the same widget; each other branch returns after its action.
            if (engaged == consolePanel.ConsoleButton)
            {
                GameEngine.Instance.OpenConsole();
            }
            if (engaged == leaderboardButton)
            {
                GameEngine.Instance.Network.ShowFacebookPage();
                return;
            }
            if (engaged == achievementsButton)
            {
                GameEngine.Instance.Network.ShowTwitterPage();
                return;
            }
            if (engaged == gaugeButton)
            {
                PushScreen(ComponentHub.Instance.NameEntryScreen, false);
                return;
            }
            if (engaged == moreGamesButton)
            {
                GameEngine.Instance.Network.ShowMoreGames();
                return;
            }
        }

        public override void DrawOverlay(ISpriteBatch batch)
        {
        }
    }
}
