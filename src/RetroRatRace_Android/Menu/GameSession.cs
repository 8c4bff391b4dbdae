/*
 * Single shared session that runs a level. It loads and verifies levels, switches between normal,
 * reward-overlay and hub modes, steps the rat, level and effects on each update, counts frames and
 * draws the scene, timers and HUD. StartLevel and StartHubSession reset the effects, rat and
 * entities before setting isRunning. Progress goes to ProgressStore, keyed by the current levelId
 * and levelName; attempt, failure and retry records are written only while timing is enabled.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PreResultsEffects = RetroRatRace.GameWorld.Entities.PreResultsReward.PreResultsEffects;
using Medal = RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal;

class GameSession
{
  public const string HubName = "hub";
  public const string IncTag = "<<INC>>";
  public const string HubTag = "<<HUB>>";
  public const string RetryTag = "<<RETRY>>";
  public const string NextTag = "<<NEXT>>";

  /// <summary>
  /// Created on first access to Instance; the constructor is private.
  /// </summary>
  private static GameSession instance = null;
  /// <summary>
  /// Expected checksum for each level name, filled on the first VerifyLevel call.
  /// </summary>
  private static Dictionary<string, uint> levelChecksums = new Dictionary<string, uint>();

  private bool isRunning;
  private Level.LevelId levelId;
  /// <summary>
  /// Set for levels with no medal times, for reward overlays and for the hub. It stops frame
  /// counting and the attempt, failure and retry records.
  /// </summary>
  private bool timingDisabled;
  /// <summary>
  /// True for reward overlays built by StartLevel. RestartLevel then only resets the rat, and Draw
  /// hides the marker.
  /// </summary>
  private bool isOverlayLevel;
  private float bestTime;
  private uint frameCount;
  private Vector pointerPosition;
  private bool pendingReward;
  private ResultsOverlay.DisplayFlags displayFlags;

  private ResultsOverlay overlay = new ResultsOverlay(true);
  private EntityManager entities = new EntityManager();
  private SpriteBatch hudBatch = new SpriteBatch(StringTable.Get(10409), 16u, true);
  /// <summary>
  /// Uses the same string id as StartLevel's fallback level. It is overwritten with the name of
  /// each untimed level that is started.
  /// </summary>
  private string returnLevelName = StringTable.Get(10451);
  private string levelName = "";
  private PlayableLevel currentLevel = new PlayableLevel();
  private RatController rat = new RatController();
  private StringBuilder timeText = new StringBuilder(10);

  #region Primitive Lists
  private EffectsSpawner effects = new EffectsSpawner();
  #endregion

  private BonusMeter fade = new BonusMeter(0f);
  private StringBuilder levelTitle = new StringBuilder();

  private GameSession()
  {
  }

  public static GameSession Instance
  {
    get
    {
      if (instance == null)
      {
        instance = new GameSession();
      }
      return instance;
    }
  }

  public bool IsRunning
  {
    get { return isRunning; }
  }

  public bool IsLevelUnlocked(Level.LevelId id, string name)
  {
    return Level.MapExists(id, name);
  }

  public bool IsPendingReward
  {
    get { return pendingReward; }
  }

  public void Stop()
  {
    isRunning = false;
  }

  /// <summary>
  /// With a non-empty rewardLevelName, the new level is a results overlay built on the previous
  /// level. Otherwise the method loads and verifies name, falling back to a default level on a
  /// checksum mismatch outside debug mode.
  /// </summary>
  public void StartLevel(bool fromMenu, Level.LevelId id, string name, string rewardLevelName = "")
  {
    bool fellBack = false;
    // Cleared and unpaused first; only the reward branch below can set them again.
    pendingReward = false;
    GameEngine.Instance.SetPaused(false);
    effects.ResetAll();
    if (rewardLevelName != "")
    {
      Level previousLevel = currentLevel;
      currentLevel = new PlayableLevel(id, rewardLevelName, false);
      ResultsPanel results = new ResultsPanel(currentLevel, previousLevel);
      currentLevel.AddEntity(Guid.NewGuid().ToString(), results);
      currentLevel.SetVariable(StringTable.Get(10463), returnLevelName, "");
      // These lines read levelName before it is overwritten with name further down, so the overlay
      // receives the previous level's name, and the new name is paired with it.
      currentLevel.SetVariable(StringTable.Get(10439), levelName, "");
      currentLevel.SetVariable(StringTable.Get(10441), name, levelName);
      currentLevel.Title = previousLevel.Title;
      currentLevel.CameraTarget = previousLevel.CameraTarget;
      timingDisabled = true;
      isOverlayLevel = true;
      // If the rat carries a pre-results effect and a medal was earned, the effect plays and the
      // rat is parked in a no-op state. Otherwise, a best medal marks the reward as pending and
      // pauses the engine.
      if (rat.Effects != default(PreResultsEffects) && results.EarnedMedal != default(Medal))
      {
        PlayRewardEffect(rat.Effects);
        rat.Reset(currentLevel.LevelTime);
        rat.SetState(NoOpState.Instance);
      }
      else
      {
        if (results.BestMedal != default(Medal))
        {
          pendingReward = true;
          GameEngine.Instance.SetPaused(true);
        }
        rat.Reset(currentLevel.LevelTime);
      }
    }
    else
    {
      currentLevel = new PlayableLevel(id, name, false);
      // Unknown names fail as well, because VerifyLevel requires both the key and a matching
      // checksum.
      if (!VerifyLevel(name, currentLevel.Checksum) && !GameEngine.Instance.InputState.DebugMode)
      {
        name = StringTable.Get(10451);
        currentLevel = new PlayableLevel(id, name, false);
        fellBack = true;
      }
      currentLevel.SetVariable(StringTable.Get(10480), Level.GetDisplayName(name), "");
      // A level whose three medal times are all 0 is untimed.
      timingDisabled = currentLevel.GoldTime == 0f && currentLevel.SilverTime == 0f && currentLevel.BronzeTime == 0f;
      isOverlayLevel = false;
      if (!timingDisabled)
      {
        bestTime = ProgressStore.Instance.GetScore(id, name);
        ProgressStore.Instance.RecordAttempt(id, name);
      }
      else
      {
        // Untimed levels become the return target that later reward overlays store through
        // SetVariable.
        returnLevelName = name;
        bestTime = 0f;
      }
      ResetTimer();
      FocusOnPlayer();
      rat.Reset(currentLevel.LevelTime);
      if (fellBack)
      {
        ComponentHub.Instance.ExtrasScreen.Flash();
      }
    }
    levelId = id;
    levelName = name;
    entities.Reset();
    currentLevel.Initialize();
    levelTitle = new StringBuilder(currentLevel.Title);
    fade.Value = 0f;
    displayFlags = default(ResultsOverlay.DisplayFlags);
    // The flags start empty for each level and gain SkipPrimary or SkipSecondary from the progress
    // settings.
    if (ProgressStore.Instance.IsUnlocked)
    {
      displayFlags |= ResultsOverlay.DisplayFlags.SkipPrimary;
    }
    if (ProgressStore.Instance.HintsEnabled)
    {
      displayFlags |= ResultsOverlay.DisplayFlags.SkipSecondary;
    }
    isRunning = true;
  }

  private static bool VerifyLevel(string name, uint checksum)
  {
    // Filled once, on the first call, while the table is still empty.
    if (levelChecksums.Count == 0)
    {
      levelChecksums.Add(StringTable.Get(10488), 225574u);
      levelChecksums.Add(StringTable.Get(10451), 1291628u);
      levelChecksums.Add(StringTable.Get(10464), 288790u);
      levelChecksums.Add(StringTable.Get(10479), 423106u);
      levelChecksums.Add(StringTable.Get(10474), 238350u);
      levelChecksums.Add(StringTable.Get(10525), 554383u);
      levelChecksums.Add(StringTable.Get(10500), 381592u);
      levelChecksums.Add(StringTable.Get(10511), 337435u);
      levelChecksums.Add(StringTable.Get(10550), 248549u);
      levelChecksums.Add(StringTable.Get(10553), 395868u);
    }
    return levelChecksums.ContainsKey(name) && levelChecksums[name] == checksum;
  }

  /// <summary>
  /// Adds one flyover entity; any effect other than the three named ones gets TopFlameRow.
  /// </summary>
  private void PlayRewardEffect(PreResultsEffects effect)
  {
    switch (effect)
    {
      case PreResultsEffects.RedFlyover:
        currentLevel.AddEntity(Guid.NewGuid().ToString(), new FlameWave(currentLevel));
        return;
      case PreResultsEffects.GoldFlyover:
        currentLevel.AddEntity(Guid.NewGuid().ToString(), new OffsetFlameRow(currentLevel));
        return;
      case PreResultsEffects.SilverFlyover:
        currentLevel.AddEntity(Guid.NewGuid().ToString(), new ArcFlameRow(currentLevel));
        return;
      default:
        currentLevel.AddEntity(Guid.NewGuid().ToString(), new TopFlameRow(currentLevel));
        return;
    }
  }

  public void StartHubSession()
  {
    effects.ResetAll();
    currentLevel = new PlayableLevel();
    // Asks for 1000 bursts, but the flakes pool holds 500, and each request the pool answers with
    // null is skipped.
    for (int i = 0; i < 1000; i++)
    {
      effects.SpawnBurst();
    }
    timingDisabled = true;
    isOverlayLevel = false;
    bestTime = 0f;
    ResetTimer();
    levelId = default(Level.LevelId);
    levelName = StringTable.Get(10528);
    rat.Reset(0f);
    entities.Reset();
    isRunning = true;
  }

  public void FocusOnPlayer()
  {
    // Passes the level's camera target id, or 0 when there is no level, to SwitchMusic.
    GameEngine.Instance.Audio.SwitchMusic(Instance.CameraTargetId, 100f, 2f, false);
  }

  private uint CameraTargetId
  {
    get
    {
      if (currentLevel == null)
      {
        return 0u;
      }
      return (uint)currentLevel.CameraTarget;
    }
  }

  public float CurrentLevelTime
  {
    get { return currentLevel.LevelTime; }
  }

  public void RestartLevel()
  {
    // Overlay levels restart by resetting the rat in place. Other levels reload through
    // StartLevel's normal path, which verifies the level again and records another attempt when
    // the level is timed.
    if (isOverlayLevel)
    {
      rat.Reset(currentLevel.LevelTime);
    }
    else
    {
      StartLevel(false, levelId, levelName, "");
    }
    entities.Reset();
  }

  public void CompleteLevel()
  {
    currentLevel.Complete();
  }

  public bool ShowingResults
  {
    get { return entities.IsShowingResults; }
  }

  /// <summary>
  /// Each update runs in this order: the rat steps and the level updates, then the parameterless
  /// effects update, then the level resolves rat and effect interactions, and finally the rat's
  /// force field acts on drops.
  /// </summary>
  public void Update(bool acceptInput)
  {
    pointerPosition.Set(GameEngine.Instance.GameSurface.PointerX, GameEngine.Instance.GameSurface.PointerY);
    rat.Step(overlay.ViewDistance, acceptInput);
    currentLevel.Update(overlay.ViewDistance);
    effects.StopAll();
    currentLevel.UpdateRat(rat, GameEngine.Instance.Audio);
    currentLevel.UpdateEffects(effects, GameEngine.Instance.Audio);
    effects.ApplyForceField(rat, GameEngine.Instance.Audio);
    // The title fade rises by 0.03 per update while the rat is interactive and still, and falls by
    // 0.03 otherwise.
    if (!Rat.HasVelocity && Rat.IsInteractive)
    {
      fade.Value += 0.03f;
    }
    else
    {
      fade.Value -= 0.03f;
    }
    if (rat.ShowsResults)
    {
      entities.ShowResults(rat.Mode);
    }
  }

  /// <summary>
  /// Counts frames only for timed levels; ElapsedSeconds divides this count by 60.
  /// </summary>
  public void AdvanceTimer()
  {
    if (!timingDisabled)
    {
      frameCount++;
    }
  }

  public void ResetTimer()
  {
    frameCount = 0u;
  }

  public float BestTime
  {
    get { return bestTime; }
    // The assigned value is not read; the setter records and stores the current ElapsedSeconds
    // instead.
    set
    {
      ProgressStore.Instance.RecordBestScore(levelId, levelName, ElapsedSeconds);
      bestTime = ElapsedSeconds;
      ProgressStore.Instance.SetScore(levelId, levelName, bestTime);
    }
  }

  public Medal MedalResult
  {
    set { ProgressStore.Instance.SetMedal(levelId, levelName, value); }
  }

  public void BeginTimeTracking()
  {
    if (!timingDisabled)
    {
      ProgressStore.Instance.RecordFailure(levelId, levelName);
    }
  }

  public void EndTimeTracking()
  {
    if (!timingDisabled)
    {
      ProgressStore.Instance.RecordRetry(levelId, levelName);
    }
  }

  /// <summary>
  /// Gold, silver and bronze each map to one record call, the default medal records a pickup, and
  /// any other value records nothing.
  /// </summary>
  public void SaveMedal(Medal medal)
  {
    if (medal == Medal.Gold)
    {
      ProgressStore.Instance.RecordMilestone(levelId, levelName);
      return;
    }
    if (medal == Medal.Silver)
    {
      ProgressStore.Instance.RecordCombo(levelId, levelName);
      return;
    }
    if (medal == Medal.Bronze)
    {
      ProgressStore.Instance.RecordBonus(levelId, levelName);
      return;
    }
    if (medal == default(Medal))
    {
      ProgressStore.Instance.RecordPickup(levelId, levelName);
    }
  }

  /// <summary>
  /// In the results view, only the results, title and prompt are drawn. Otherwise, the background
  /// pass draws the level and then the particles pool, and the foreground pass draws the rat and
  /// then the other effect pools.
  /// </summary>
  public void Draw(ISpriteBatch batcher, bool showControls)
  {
    overlay.SetOrigin(rat.Position.X, rat.Position.Y);
    batcher.Submit(new Rgb(0, 0, 0));
    bool allowsPause = rat.AllowsPause;
    float margin;
    if (rat.ShowsResults)
    {
      entities.DrawResults(batcher);
      uint promptText = 203u;
      if (GameEngine.Instance.Settings.TouchControls)
      {
        promptText = 202u;
      }
      batcher.DrawWrapped(3u, 16f, batcher.Bounds.Left, batcher.Bounds.Top, batcher.Bounds.Width,
        batcher.Bounds.Height * 0.35f, 201u, SpriteFlags.Outline | SpriteFlags.MiddleAligned, Alignment.Center,
        new Rgba(1f, 0f, 0f, 0.75f), default(float?));
      // The prompt appears only while the rat waits for input, and it uses a different string id
      // under touch controls.
      if (rat.State == AwaitInputState.Instance)
      {
        batcher.DrawWrapped(3u, 12f, batcher.Bounds.Left, batcher.Bounds.Top + batcher.Bounds.Height * 0.77f,
          batcher.Bounds.Width, batcher.Bounds.Height * 0.23f, promptText, SpriteFlags.MiddleAligned,
          Alignment.Center, new Rgba(0f, 1f, 1f, 0.75f), default(float?));
      }
    }
    else
    {
      IMeshWriter backWriter = entities.BeginBackground(allowsPause);
      using (new ScopedTrace(StringTable.Get(10543), StringTable.Get(10539), ""))
      {
        currentLevel.Draw(overlay, backWriter, batcher, false);
      }
      using (new ScopedTrace(StringTable.Get(10582), StringTable.Get(10561), ""))
      {
        effects.DrawTopEffects(batcher, backWriter, rat.Position.X, rat.Position.Y, overlay.ScaleToPixels(1f));
      }
      entities.EndBackground(batcher);
      IMeshWriter frontWriter = entities.BeginForeground(allowsPause);
      using (new ScopedTrace(StringTable.Get(10596), StringTable.Get(10539), ""))
      {
        rat.Render(overlay, batcher, frontWriter);
      }
      using (new ScopedTrace(StringTable.Get(10605), StringTable.Get(10652), ""))
      {
        effects.DrawEffects(batcher, frontWriter, rat.Position.X, rat.Position.Y, overlay.ScaleToPixels(1f));
      }
      entities.EndForeground(batcher);
    }
    margin = 25f;
    // Both times share one row, elapsed time centered and best time right-aligned, and each is
    // shown only when it is above zero.
    if (frameCount > 0u)
    {
      timeText.Length = 0;
      timeText.AppendFormat(StringTable.Get(10632), ElapsedSeconds);
      batcher.DrawWrappedText(2u, 20f, batcher.Bounds.Left + margin, batcher.Bounds.Top + margin,
        batcher.Bounds.Width - margin * 2f, 20f, timeText, SpriteFlags.Outline, Alignment.Center,
        new Rgba(0, 255, 255, 128), false, default(float?));
    }
    if (bestTime > 0f)
    {
      timeText.Length = 0;
      timeText.AppendFormat(StringTable.Get(10632), bestTime);
      batcher.DrawWrappedText(2u, 20f, batcher.Bounds.Left + margin, batcher.Bounds.Top + margin,
        batcher.Bounds.Width - margin * 2f, 20f, timeText, SpriteFlags.Outline | SpriteFlags.RightAligned,
        Alignment.Center, new Rgba(0, 255, 255, 128), false, default(float?));
    }
    // The title fades with the meter; during results with no fade left, it is drawn at full
    // opacity.
    if (fade.Current > 0f)
    {
      overlay.DrawTitle(batcher, levelTitle, fade.Current);
      if (!isOverlayLevel)
      {
        overlay.DrawMarker(batcher, fade.Current, displayFlags);
      }
    }
    else if (rat.ShowsResults)
    {
      overlay.DrawTitle(batcher, levelTitle, 1f);
    }
    using (new ScopedTrace(StringTable.Get(10675), StringTable.Get(10539), ""))
    {
      hudBatch.Begin(7u, Alignment.Center);
      overlay.DrawFrameBorders(batcher, hudBatch);
      if (rat.ShowsResults)
      {
        // Frames the central half of the screen, from 25 to 75 percent on each axis, with four
        // lines.
        float left = batcher.Bounds.Left + batcher.Bounds.Width * 0.25f;
        float top = batcher.Bounds.Top + batcher.Bounds.Height * 0.25f;
        float width = batcher.Bounds.Width * 0.5f;
        float height = batcher.Bounds.Height * 0.5f;
        Rgba frameColor = new Rgba(0.4f);
        hudBatch.WriteLine(3u, left, top, left + width, top, FixedValues.Setting29, frameColor);
        hudBatch.WriteLine(3u, left, top + height, left + width, top + height, FixedValues.Setting29, frameColor);
        hudBatch.WriteLine(3u, left, top, left, top + height, FixedValues.Setting29, frameColor);
        hudBatch.WriteLine(3u, left + width, top, left + width, top + height, FixedValues.Setting29, frameColor);
      }
      if (showControls && GameEngine.Instance.Settings.TouchControls)
      {
        overlay.DrawPointer(hudBatch, pointerPosition.X, pointerPosition.Y, fade.Current, displayFlags,
          rat.IsInteractive);
      }
      hudBatch.End(batcher);
    }
  }

  /// <summary>
  /// Uses only the distance of (x, y) from the origin, so (3, 4) gives 5, and returns the overlay's
  /// fade factor for that distance.
  /// </summary>
  public float GetHeightAt(float x, float y)
  {
    Vector offset = new Vector(x, y);
    float distance = offset.Length;
    return overlay.GetFadeFactor(distance);
  }

  public RatController Rat
  {
    get { return rat; }
  }

  public EffectsSpawner Effects
  {
    get { return effects; }
  }

  public ResultsOverlay Renderer
  {
    get { return overlay; }
  }

  public float ElapsedSeconds
  {
    // Divides the frame count by 60 and rounds to two decimals: 150 frames gives 2.5, and 100
    // frames gives 1.67.
    get { return (float)Math.Round(frameCount / 60f, 2); }
  }
}
