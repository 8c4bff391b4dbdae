using System;
using System.IO;
using Xunit;

namespace RetroRatRace.Tests
{
// The main menu (ResultsScreen) and the options screens reached from it (issue 5); their settings last across a restart.
public class MenuTests
{
	// The device pixel of a point in the game's view units (drawn centred, ScalePercent of the screen's height).
	static float PxScale { get { return GameEngine.Instance.GameView.Height * GameEngine.Instance.Game.ScalePercent / 100f / GameEngine.Instance.Game.Bounds.Height; } }

	static float PxX(float x) { return GameEngine.Instance.GameView.Width / 2f + (x - GameEngine.Instance.Game.Bounds.CenterX) * PxScale; }

	static float PxY(float y) { return GameEngine.Instance.GameView.Height / 2f + (y - GameEngine.Instance.Game.Bounds.CenterY) * PxScale; }

	// Taps the middle of a widget of the screen in front, then lets the next screen fade in.
	static void Tap(GameHarness game, WidgetContainer screen, ChildWidget child)
	{
		game.Tap(PxX(screen.ResolvedX + child.OffsetX + child.Width / 2f), PxY(screen.ResolvedY + child.OffsetY + child.Height / 2f));
		game.Frames(60);
	}

	static void Tap(GameHarness game, Widget widget)
	{
		game.Tap(PxX(widget.ScreenX + widget.Width / 2f), PxY(widget.ScreenY + widget.Height / 2f));
		game.Frames(60);
	}

	static ChildWidget Child(WidgetContainer screen, uint labelId)
	{
		string text = GameEngine.Instance.TouchInput.BuildLabel(labelId).ToString();
		for (uint i = 0; i < screen.ChildCount; i++)
		{
			LabelElement label = screen.GetChild(i) as LabelElement;
			if (label != null && label.Text.ToString() == text && label.IsInteractive)
				return label;
		}
		throw new InvalidOperationException("no button " + text + " on " + screen.TypeName);
	}

	static T ChildOf<T>(WidgetContainer screen, int nth = 0) where T : ChildWidget
	{
		for (uint i = 0; i < screen.ChildCount; i++)
			if (screen.GetChild(i) is T && nth-- == 0)
				return (T)screen.GetChild(i);
		throw new InvalidOperationException("no " + typeof(T).Name + " on " + screen.TypeName);
	}

	// Drags a slider's thumb to percent, holding it there for holdFrames (0: a tap at that point).
	static void Drag(GameHarness game, WidgetContainer screen, Slider slider, float percent, int holdFrames = 10)
	{
		float left = screen.ResolvedX + slider.OffsetX, y = PxY(screen.ResolvedY + slider.OffsetY + slider.Height / 2f);
		float inset = slider.ThumbSize + slider.TrackPadding;
		float x = PxX(left + inset + (slider.Width - inset * 2f) * percent / 100f);
		if (holdFrames == 0)
		{
			game.Tap(x, y);
			return;
		}
		game.TouchDown(PxX(left + slider.Width / 2f), y);
		game.Frames(2);
		game.TouchMove(x, y);
		game.Frames(holdFrames);
		game.TouchUp(x, y);
		game.Frames(2);
	}

	// Where Binding lays out the dialog's first (yes/OK) or second (no) button, in device pixels.
	static float[] DialogButton(int button)
	{
		PanelLayout2 layout = SkinLayout.Instance;
		IBounds b = GameEngine.Instance.Game.Bounds;
		float boxHeight = layout.LabelStyle.Height + layout.LabelStyle.Width * 3f + layout.ButtonStyle.Width * 1.5f;
		float top = b.Top + (b.Height - boxHeight) / 2f + layout.LabelStyle.Height + layout.LabelStyle.Width * 3f + layout.ButtonStyle.Width * 0.75f;
		float left = b.Left + (b.Width - layout.Metrics.Width) / 2f + layout.LabelStyle.X;
		return new[] { PxX(left + layout.LabelStyle.Y / 4f * (1 + 2 * button)), PxY(top) };
	}

	static void TapDialog(GameHarness game, int button)
	{
		float[] at = DialogButton(button);
		game.Tap(at[0], at[1]);
		game.Frames(60);
	}

	[Fact]
	public void VolumesAndDeadZoneSetOnTheirScreensAreThereAfterARestart()
	{
		GameHarness game = GameHarness.Start();
		GameEngine.Instance.ScreenStack.Create("Ann");
		game.Frames(60);
		ComponentHub hub = ComponentHub.Instance;
		Tap(game, hub.BrakeControl, Child(hub.BrakeControl, 35u));
		Assert.Same(hub.ThrottleControl, game.Current);
		Tap(game, hub.ThrottleControl, Child(hub.ThrottleControl, 48u));
		Assert.Same(hub.SteeringWheel, game.Current);

		StringWriter device = new StringWriter();
		TextWriter stdout = Console.Out;
		Console.SetOut(device);
		try
		{
			Drag(game, hub.SteeringWheel, ChildOf<Slider>(hub.SteeringWheel), 25f, 130);
			Drag(game, hub.SteeringWheel, ChildOf<Slider>(hub.SteeringWheel, 1), 60f);
		}
		finally
		{
			Console.SetOut(stdout);
		}
		// A preview sound every 60 frames while the music slider is held, none for the effects slider.
		Assert.InRange(System.Text.RegularExpressions.Regex.Matches(device.ToString(), @"\[sound\] start click\.wav").Count, 2, 3);
		Assert.Equal(25f, GameEngine.Instance.HostView.MusicVolume);
		Assert.Equal(60f, GameEngine.Instance.HostView.EffectsVolume);
		Tap(game, hub.SteeringWheel, Child(hub.SteeringWheel, 5u));
		Assert.Same(hub.ThrottleControl, game.Current);

		// The dead-zone screen (its button shows only with Settings.ShowExtraOptions): slider and defaults.
		GameEngine.Instance.ScreenManager.SwitchTo(hub.FuelTank, hub.FuelTank.DefaultFadeSpeed, hub.FuelTank.DefaultPercent);
		game.Frames(60);
		Drag(game, hub.FuelTank, ChildOf<Slider>(hub.FuelTank), 40f);
		Assert.Equal(40f, GameEngine.Instance.GameSurface.Health);
		Tap(game, hub.FuelTank, Child(hub.FuelTank, 55u));
		Assert.Equal((float)GameEngine.Instance.MinUpdateInterval, GameEngine.Instance.GameSurface.Health);
		Drag(game, hub.FuelTank, ChildOf<Slider>(hub.FuelTank), 30f);
		Tap(game, hub.FuelTank, Child(hub.FuelTank, 5u));
		Assert.Same(hub.ThrottleControl, game.Current);

		game = game.Restart();
		Assert.Equal("Ann", GameEngine.Instance.ScreenStack.CurrentLevelName);
		Assert.Equal(25f, GameEngine.Instance.HostView.MusicVolume);
		Assert.Equal(60f, GameEngine.Instance.HostView.EffectsVolume);
		Assert.Equal(30f, GameEngine.Instance.GameSurface.Health);
		game.Frames(60);
		hub = ComponentHub.Instance;
		Tap(game, hub.BrakeControl, Child(hub.BrakeControl, 35u));
		Tap(game, hub.ThrottleControl, Child(hub.ThrottleControl, 48u));
		Assert.Equal(25f, ChildOf<Slider>(hub.SteeringWheel).Percent);
		Tap(game, hub.SteeringWheel, Child(hub.SteeringWheel, 55u));
		Assert.Equal(GameEngine.Instance.HostView.DefaultMusicVolume(), GameEngine.Instance.HostView.MusicVolume);
		Assert.Equal(GameEngine.Instance.HostView.DefaultMusicVolume(), ChildOf<Slider>(hub.SteeringWheel).Percent);
		game.Stop();
	}
	static string[] Modes(WidgetContainer screen)
	{
		System.Collections.Generic.List<string> shown = new System.Collections.Generic.List<string>();
		for (int i = 0; i < 5; i++)
			if (ChildOf<ListItem>(screen, i).IsVisible)
				shown.Add(ChildOf<ListItem>(screen, i).Text.ToString());
		return shown.ToArray();
	}

	[Fact]
	public void DisplayModeIsRevertedWhenItsConfirmTimesOutAndKeptWhenConfirmed()
	{
		GameHarness game = GameHarness.Start();
		ComponentHub hub = ComponentHub.Instance;
		IInventory display = GameEngine.Instance.Game.Display;
		// Reached from Options' display button, which shows only with Settings.ShowExtraOptions.
		GameEngine.Instance.ScreenManager.SwitchTo(hub.GearLever, hub.GearLever.DefaultFadeSpeed, hub.GearLever.DefaultPercent);
		game.Frames(60);
		ItemPickerScreen screen = hub.GearLever;
		Assert.Equal(new[] { "1280 x 720", "854 x 480", "800 x 480" }, Modes(screen));
		Assert.True(ChildOf<ListItem>(screen).IsSelected);
		EnumSelector filter = ChildOf<EnumSelector>(screen);
		Tap(game, screen, filter);
		Assert.Equal(ResultRank.Other, filter.CurrentValue);
		Assert.Equal(new[] { "800 x 600", "640 x 480" }, Modes(screen));
		Tap(game, screen, filter);
		Tap(game, screen, filter);
		Assert.Equal(ResultRank.Wide, filter.CurrentValue);

		Tap(game, screen, ChildOf<ListItem>(screen, 1));
		Tap(game, screen, Child(screen, 65u));
		Assert.True(screen.IsDialogOpen);
		Assert.Equal("854 x 480", display.CurrentMode.ToString());
		game.Frames(7 * 60 - 60);
		Assert.False(screen.IsDialogOpen);
		Assert.Equal("1280 x 720", display.CurrentMode.ToString());
		Assert.Same(screen, game.Current);

		Drag(game, screen, ChildOf<Slider>(screen), 80f, 0);
		Assert.Equal(80, GameEngine.Instance.Game.ScalePercent);
		EnumSelector quality = ChildOf<EnumSelector>(screen, 1);
		Tap(game, screen, quality);
		Assert.Equal(ResultGrade.Fail, display.Quality);
		Tap(game, screen, ChildOf<ListItem>(screen, 2));
		Tap(game, screen, Child(screen, 65u));
		TapDialog(game, 0);
		Assert.Equal("800 x 480", display.CurrentMode.ToString());
		Assert.Same(hub.ThrottleControl, game.Current);

		GameEngine.Instance.ScreenManager.SwitchTo(screen, screen.DefaultFadeSpeed, screen.DefaultPercent);
		game.Frames(60);
		Assert.True(ChildOf<ListItem>(screen, 2).IsSelected);
		Drag(game, screen, ChildOf<Slider>(screen), 50f, 0);
		Tap(game, screen, quality);
		Assert.Equal(50, GameEngine.Instance.Game.ScalePercent);
		Tap(game, screen, Child(screen, 61u));
		Assert.Equal(100, GameEngine.Instance.Game.ScalePercent);
		Assert.Equal(100f, ChildOf<Slider>(screen).Percent);
		Tap(game, screen, Child(screen, 1u));
		Assert.Equal(80, GameEngine.Instance.Game.ScalePercent);
		Assert.Equal(ResultGrade.Fail, display.Quality);
		Assert.Same(hub.ThrottleControl, game.Current);

		game = game.Restart();
		Assert.Equal(80, GameEngine.Instance.Game.ScalePercent);
		Assert.Equal("800 x 480", GameEngine.Instance.Game.Display.CurrentMode.ToString());
		Assert.Equal(ResultGrade.Fail, GameEngine.Instance.Game.Display.Quality);
		game.Stop();
	}
	static object Field(object owner, string name)
	{
		return owner.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(owner);
	}

	[Fact]
	public void MainMenuPlaysResumesEndsTheGameAndOpensLinksAndConsole()
	{
		GameHarness game = GameHarness.Start();
		GameEngine.Instance.ScreenStack.Create("Ann");
		game.Frames(60);
		ComponentHub hub = ComponentHub.Instance;
		ResultsScreen menu = hub.BrakeControl;
		GameEngine.Instance.ScreenManager.SwitchTo(hub.ThrottleControl, 0f, 0f);
		Tap(game, hub.ThrottleControl, Child(hub.ThrottleControl, 5u));
		Assert.Same(menu, game.Current);
		Assert.Equal("Profile: Ann", ChildOf<LabelElement>(menu).Text.ToString());
		Assert.False(ChildOf<ScalableWidget>(menu, 2).IsEnabled);

		Tap(game, menu, Child(menu, 33u));
		Assert.Same(hub.StartStopScreen, game.Current);
		Assert.True(GameSession.Instance.IsRunning);
		Tap(game, (Widget)Field(hub.StartStopScreen, "pauseButton"));
		Assert.Same(menu, game.Current);
		Tap(game, menu, Child(menu, 34u));
		Assert.Same(hub.StartStopScreen, game.Current);
		Tap(game, (Widget)Field(hub.StartStopScreen, "pauseButton"));

		Tap(game, menu, Child(menu, 29u));
		Assert.True(menu.IsDialogOpen);
		TapDialog(game, 1);
		Assert.False(menu.IsDialogOpen);
		Assert.True(GameSession.Instance.IsRunning);
		Tap(game, menu, Child(menu, 29u));
		TapDialog(game, 0);
		Assert.False(GameSession.Instance.IsRunning);
		Assert.Same(hub.BonusTimer, game.Current);

		GameEngine.Instance.ScreenManager.SwitchTo(menu, 0f, 0f);
		game.Frames(2);
		Assert.False(ChildOf<ScalableWidget>(menu, 2).IsEnabled);
		Tap(game, menu, Child(menu, 36u));
		Assert.True(menu.IsDialogOpen);
		TapDialog(game, 1);
		Assert.Same(menu, game.Current);

		object toolbar = Field(menu, "optionsMenu");
		foreach (string button in new[] { "leaderboardButton", "achievementsButton", "moreGamesButton" })
			Tap(game, (Widget)Field(toolbar, button));
		Assert.Equal(new[] { "http://www.facebook.com/SampleGames", "http://twitter.com/SampleGames", "http://blog.samplegames.example/" },
			System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(game.Activity.StartedIntents, i => i.Data.ToString())));
		Tap(game, (Widget)Field(toolbar, "gaugeButton"));
		Assert.Same(hub.SpeedGauge, game.Current);
		GameEngine.Instance.ScreenManager.SwitchTo(menu, 0f, 0f);
		game.Frames(2);
		Tap(game, ((SimpleEngineDotNet.Forms.GameForms.ConsoleButtonPanel)Field(toolbar, "consolePanel")).ConsoleButton);
		Assert.True(GameEngine.Instance.IsPrimaryView);
		game.Stop();
	}
	[Fact]
	public void SliderRoundsToItsStepAndStaysWithinZeroToHundred()
	{
		Slider slider = new Slider(SkinLayout.Instance);
		slider.Step = 5f;
		slider.Step = 0f;
		Assert.Equal(5f, slider.Step);
		slider.Percent = 33.4f;
		Assert.Equal(35f, slider.Percent);
		slider.Increment();
		Assert.Equal(40f, slider.Percent);
		slider.Percent = -7f;
		slider.Decrement();
		Assert.Equal(0f, slider.Percent);
		slider.Percent = 250f;
		slider.Increment();
		Assert.Equal(100f, slider.Percent);
		slider.SetPercentFromValue(15f, 10f, 20f);
		Assert.Equal(50f, slider.Percent);
		Assert.Equal(20f, slider.Interpolate(10f, 30f));
		slider.SetPercentFromValue(3f, 3f, 3f);
		Assert.Equal(0f, slider.Percent);
	}

	[Fact]
	public void ModeListPagesFiveAtATimeAndAHeldArrowKeyMovesTheFocusedSlider()
	{
		GameHarness game = GameHarness.Start();
		game.View.Layout(1920, 1080);
		ItemPickerScreen screen = ComponentHub.Instance.GearLever;
		GameEngine.Instance.ScreenManager.SwitchTo(screen, screen.DefaultFadeSpeed, screen.DefaultPercent);
		game.Frames(60);
		Assert.Equal(5, Modes(screen).Length);
		Tap(game, screen, ChildOf<EnumSelector>(screen));
		Assert.Equal(3, Modes(screen).Length);
		Tap(game, screen, ChildOf<EnumSelector>(screen));
		Assert.Equal(ResultRank.All, ChildOf<EnumSelector>(screen).CurrentValue);
		string[] first = Modes(screen);
		ArrowButton previous = ChildOf<ArrowButton>(screen), next = ChildOf<ArrowButton>(screen, 1);
		Assert.Equal(5, first.Length);
		Assert.False(previous.IsEnabled);
		Assert.True(next.IsEnabled);
		Tap(game, screen, next);
		string[] second = Modes(screen);
		Assert.Equal(3, second.Length);
		Assert.Empty(System.Linq.Enumerable.Intersect(first, second));
		Assert.True(previous.IsEnabled);
		Assert.False(next.IsEnabled);
		Tap(game, screen, previous);
		Assert.Equal(first, Modes(screen));

		Slider scale = ChildOf<Slider>(screen);
		Drag(game, screen, scale, 60f, 0);
		game.KeyDown(21);
		game.Frames(12);
		game.KeyUp(21);
		game.Frames(2);
		Assert.InRange(scale.Percent, 49f, 51f);
		Assert.Equal((int)scale.Percent, GameEngine.Instance.Game.ScalePercent);
		game.Stop();
	}
	[Fact]
	public void ConfirmDialogWaitsAndTakesOnlyAButtonPressedAndReleasedOnItOnceOpen()
	{
		GameHarness game = GameHarness.Start();
		game.Frames(60);
		ResultsScreen menu = ComponentHub.Instance.BrakeControl;
		ChildWidget exit = Child(menu, 36u);
		game.Tap(PxX(menu.ResolvedX + exit.OffsetX + exit.Width / 2f), PxY(menu.ResolvedY + exit.OffsetY + exit.Height / 2f));
		float[] yes = DialogButton(0), no = DialogButton(1);
		game.TouchDown(no[0], no[1]);
		game.Frames(1);
		game.TouchUp(no[0], no[1]);
		Assert.True(menu.IsDialogOpen);
		game.Frames(1200);
		game.TouchDown(yes[0], yes[1]);
		game.Frames(1);
		game.TouchMove(no[0], no[1]);
		game.Frames(1);
		game.TouchUp(no[0], no[1]);
		game.Frames(1);
		Assert.True(menu.IsDialogOpen);
		TapDialog(game, 1);
		Assert.False(menu.IsDialogOpen);
		Assert.Same(menu, game.Current);
		game.Stop();
	}
	[Fact]
	public void AboutShowsTheVersionAndPagesItsTextsEveryNineSeconds()
	{
		GameHarness game = GameHarness.Start();
		game.Frames(60);
		ComponentHub hub = ComponentHub.Instance;
		Tap(game, hub.BrakeControl, Child(hub.BrakeControl, 35u));
		Tap(game, hub.ThrottleControl, Child(hub.ThrottleControl, 51u));
		Assert.Same(hub.EngineHeat, game.Current);
		PagedTextBox text = ChildOf<PagedTextBox>(hub.EngineHeat);
		Assert.StartsWith("Retro Rat Race, version " + GameEngine.Instance.Settings.VersionMajor, text.Text.ToString());
		game.Frames(9 * 60);
		Assert.Equal(GameEngine.Instance.TouchInput.BuildLabel(68u).ToString(), text.Text.ToString());
		game.Frames(9 * 60);
		Assert.Equal(GameEngine.Instance.Settings.GetTextLines(100u, 75u)[0], text.Text.ToString());
		Tap(game, hub.EngineHeat, Child(hub.EngineHeat, 5u));
		Assert.Same(hub.ThrottleControl, game.Current);
		Tap(game, hub.ThrottleControl, Child(hub.ThrottleControl, 51u));
		Assert.StartsWith("Retro Rat Race, version ", text.Text.ToString());
		game.Stop();
	}
}
}
