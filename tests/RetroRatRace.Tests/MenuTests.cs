/*
 * Walks the menus by tapping children found either by their label text or by their order among
 * children of one type. Widget positions go from game units to device pixels through the harness,
 * and dialog buttons are placed from the skin layout. The tests check that volumes, dead zone,
 * display mode, scale and quality take effect at once and survive a Restart over the same files
 * folder. Other tests cover the main menu's actions and links, paging through the mode list, the
 * about screen's timed pages and the confirm dialog's press-and-release rule.
 */
using System;
using Xunit;
using static RetroRatRace.Tests.GameHarness;

namespace RetroRatRace.Tests
{
// The main menu (ResultsScreen) and the options screens reached from it (issue 5); their settings last across a restart.
public class MenuTests
{
	/// <summary>
	/// Looks the child up by its label text, built from the game's label table, so tests follow
	/// label ids and not child indexes. It returns the first interactive LabelElement with that
	/// text and throws if there is none.
	/// </summary>
	static ChildWidget Child(WidgetContainer screen, uint labelId)
	{
		string text = Label(labelId);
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
		// Because && short-circuits, nth counts down only on children of type T, so nth=1 skips
		// the first T and returns the second.
		for (uint i = 0; i < screen.ChildCount; i++)
			if (screen.GetChild(i) is T && nth-- == 0)
				return (T)screen.GetChild(i);
		throw new InvalidOperationException("no " + typeof(T).Name + " on " + screen.TypeName);
	}

	// Drags a slider's thumb to percent, holding it there for holdFrames (0: a tap at that point).
	static void Drag(GameHarness game, WidgetContainer screen, Slider slider, float percent, int holdFrames = 10)
	{
		float left = screen.ResolvedX + slider.OffsetX, y = ScreenY(screen.ResolvedY + slider.OffsetY + slider.Height / 2f);
		// The thumb cannot reach the first or last inset (thumb size plus padding) of the track,
		// so percent maps onto the width left between them. With width 300 and inset 20, 25% lands
		// at left + 20 + 260 × 0.25 = left + 85.
		float inset = slider.ThumbSize + slider.TrackPadding;
		float x = ScreenX(left + inset + (slider.Width - inset * 2f) * percent / 100f);
		if (holdFrames == 0)
		{
			game.Tap(x, y);
			return;
		}
		// The press starts in the slider's middle and only the move reaches the target, so the
		// value comes from dragging rather than from the press point.
		game.TouchDown(ScreenX(left + slider.Width / 2f), y);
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
		// The box is the label's top offset, three label rows and one and a half button heights.
		// It is centred on the bounds, and the button row's centre is 0.75 of a button height
		// below the three rows.
		float boxHeight = layout.LabelStyle.Y + layout.LabelStyle.Height * 3f + layout.ButtonStyle.Height * 1.5f;
		float top = b.Top + (b.Height - boxHeight) / 2f + layout.LabelStyle.Y + layout.LabelStyle.Height * 3f + layout.ButtonStyle.Height * 0.75f;
		float left = b.Left + (b.Width - layout.Metrics.Width) / 2f + layout.LabelStyle.X;
		// Button n is centred at (1+2n)/4 of the label width: a quarter across for yes, three
		// quarters across for no.
		return new[] { ScreenX(left + layout.LabelStyle.Width / 4f * (1 + 2 * button)), ScreenY(top) };
	}

	static void TapDialog(GameHarness game, int button)
	{
		float[] at = DialogButton(button);
		game.Tap(at[0], at[1]);
		// 60 frames let the dialog close and any fade it starts finish before the next check.
		game.Frames(60);
	}

	[Fact]
	public void VolumesAndDeadZoneSetOnTheirScreensAreThereAfterARestart()
	{
		GameHarness game = GameHarness.Start();
		GameEngine.Instance.Profiles.Create("Ann");
		game.Frames(60);
		ComponentHub hub = ComponentHub.Instance;
		game.TapChild(hub.ResultsScreen, Child(hub.ResultsScreen, 35u), framesAfter: 60);
		Assert.Same(hub.ExtraMenu, game.Current);
		game.TapChild(hub.ExtraMenu, Child(hub.ExtraMenu, 48u), framesAfter: 60);
		Assert.Same(hub.AudioOptionsScreen, game.Current);

		// The console output is captured while dragging so that the preview sounds it logs can be
		// counted.
		string device = Printed(() =>
		{
			Drag(game, hub.AudioOptionsScreen, ChildOf<Slider>(hub.AudioOptionsScreen), 25f);
			// At 60 frames a second, the 130-frame hold on the effects slider gives 2 or 3
			// previews, depending on when the first one falls.
			Drag(game, hub.AudioOptionsScreen, ChildOf<Slider>(hub.AudioOptionsScreen, 1), 60f, 130);
		});
		// A preview sound every 60 frames while the effects slider is held, none for the music slider.
		Assert.InRange(System.Text.RegularExpressions.Regex.Matches(device, @"\[sound\] start click\.wav").Count, 2, 3);
		Assert.Equal(25f, GameEngine.Instance.Audio.MusicVolume);
		Assert.Equal(60f, GameEngine.Instance.Audio.EffectsVolume);
		game.TapChild(hub.AudioOptionsScreen, Child(hub.AudioOptionsScreen, 5u), framesAfter: 60);
		Assert.Same(hub.ExtraMenu, game.Current);

		// The dead-zone screen (its button shows only with Settings.ShowExtraOptions): slider and defaults.
		GameEngine.Instance.ScreenManager.SwitchTo(hub.BrightnessScreen, hub.BrightnessScreen.DefaultFadeSpeed, hub.BrightnessScreen.DefaultPercent);
		game.Frames(60);
		Drag(game, hub.BrightnessScreen, ChildOf<Slider>(hub.BrightnessScreen), 40f);
		Assert.Equal(40f, GameEngine.Instance.GameSurface.DeadZone);
		game.TapChild(hub.BrightnessScreen, Child(hub.BrightnessScreen, 55u), framesAfter: 60);
		// Label 55's defaults put the dead zone back to the engine's MinUpdateInterval.
		Assert.Equal((float)GameEngine.Instance.MinUpdateInterval, GameEngine.Instance.GameSurface.DeadZone);
		Drag(game, hub.BrightnessScreen, ChildOf<Slider>(hub.BrightnessScreen), 30f);
		game.TapChild(hub.BrightnessScreen, Child(hub.BrightnessScreen, 5u), framesAfter: 60);
		Assert.Same(hub.ExtraMenu, game.Current);

		// Restart reuses the files folder, so the profile and every setting below must be read
		// back from what the first run saved.
		game = game.Restart();
		Assert.Equal("Ann", GameEngine.Instance.Profiles.ProfileName);
		Assert.Equal(25f, GameEngine.Instance.Audio.MusicVolume);
		Assert.Equal(60f, GameEngine.Instance.Audio.EffectsVolume);
		Assert.Equal(30f, GameEngine.Instance.GameSurface.DeadZone);
		game.Frames(60);
		// A restart builds new singletons, so the hub has to be fetched again.
		hub = ComponentHub.Instance;
		game.TapChild(hub.ResultsScreen, Child(hub.ResultsScreen, 35u), framesAfter: 60);
		game.TapChild(hub.ExtraMenu, Child(hub.ExtraMenu, 48u), framesAfter: 60);
		Assert.Equal(25f, ChildOf<Slider>(hub.AudioOptionsScreen).Percent);
		game.TapChild(hub.AudioOptionsScreen, Child(hub.AudioOptionsScreen, 55u), framesAfter: 60);
		Assert.Equal(GameEngine.Instance.Audio.DefaultMusicVolume(), GameEngine.Instance.Audio.MusicVolume);
		// Defaults change both the stored volume and the slider showing it.
		Assert.Equal(GameEngine.Instance.Audio.DefaultMusicVolume(), ChildOf<Slider>(hub.AudioOptionsScreen).Percent);
		game.Stop();
	}
	/// <summary>
	/// The list shows five rows at a time; this returns the texts of those among the first five
	/// ListItems that are visible.
	/// </summary>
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
		GameEngine.Instance.ScreenManager.SwitchTo(hub.ItemPickerScreen, hub.ItemPickerScreen.DefaultFadeSpeed, hub.ItemPickerScreen.DefaultPercent);
		game.Frames(60);
		ItemPickerScreen screen = hub.ItemPickerScreen;
		// At 1280x720 the first filter lists three modes, with the first selected.
		Assert.Equal(new[] { "1280 x 720", "854 x 480", "800 x 480" }, Modes(screen));
		Assert.True(ChildOf<ListItem>(screen).IsSelected);
		EnumSelector filter = ChildOf<EnumSelector>(screen);
		game.TapChild(screen, filter, framesAfter: 60);
		Assert.Equal(ResultRank.Other, filter.CurrentValue);
		Assert.Equal(new[] { "800 x 600", "640 x 480" }, Modes(screen));
		game.TapChild(screen, filter, framesAfter: 60);
		// Two more taps cycle the filter on to Wide.
		game.TapChild(screen, filter, framesAfter: 60);
		Assert.Equal(ResultRank.Wide, filter.CurrentValue);

		game.TapChild(screen, ChildOf<ListItem>(screen, 1), framesAfter: 60);
		game.TapChild(screen, Child(screen, 65u), framesAfter: 60);
		Assert.True(screen.IsDialogOpen);
		// Applying changes the mode at once, before the confirm is answered.
		Assert.Equal("854 x 480", display.CurrentMode.ToString());
		// Together with the 60 frames after the tap, this waits 420 frames, or 7 seconds, of no
		// answer; the dialog then closes by itself and the mode goes back.
		game.Frames(7 * 60 - 60);
		Assert.False(screen.IsDialogOpen);
		Assert.Equal("1280 x 720", display.CurrentMode.ToString());
		Assert.Same(screen, game.Current);

		// A single tap on the slider sets the scale without a drag.
		Drag(game, screen, ChildOf<Slider>(screen), 80f, 0);
		Assert.Equal(80, GameEngine.Instance.Game.ScalePercent);
		EnumSelector quality = ChildOf<EnumSelector>(screen, 1);
		game.TapChild(screen, quality, framesAfter: 60);
		Assert.Equal(ResultGrade.Fail, display.Quality);
		game.TapChild(screen, ChildOf<ListItem>(screen, 2), framesAfter: 60);
		game.TapChild(screen, Child(screen, 65u), framesAfter: 60);
		// Yes keeps the new mode and leaves for ExtraMenu.
		TapDialog(game, 0);
		Assert.Equal("800 x 480", display.CurrentMode.ToString());
		Assert.Same(hub.ExtraMenu, game.Current);

		GameEngine.Instance.ScreenManager.SwitchTo(screen, screen.DefaultFadeSpeed, screen.DefaultPercent);
		game.Frames(60);
		// Reopening the screen shows the kept mode as selected.
		Assert.True(ChildOf<ListItem>(screen, 2).IsSelected);
		Drag(game, screen, ChildOf<Slider>(screen), 50f, 0);
		game.TapChild(screen, quality, framesAfter: 60);
		Assert.Equal(50, GameEngine.Instance.Game.ScalePercent);
		game.TapChild(screen, Child(screen, 61u), framesAfter: 60);
		// Label 61 resets the scale and its slider to 100.
		Assert.Equal(100, GameEngine.Instance.Game.ScalePercent);
		Assert.Equal(100f, ChildOf<Slider>(screen).Percent);
		// Leaving through label 1 puts back the scale and quality that were in effect when the
		// screen was reopened, undoing the later reset and the quality tap.
		game.TapChild(screen, Child(screen, 1u), framesAfter: 60);
		Assert.Equal(80, GameEngine.Instance.Game.ScalePercent);
		Assert.Equal(ResultGrade.Fail, display.Quality);
		Assert.Same(hub.ExtraMenu, game.Current);

		game = game.Restart();
		Assert.Equal(80, GameEngine.Instance.Game.ScalePercent);
		Assert.Equal("800 x 480", GameEngine.Instance.Game.Display.CurrentMode.ToString());
		Assert.Equal(ResultGrade.Fail, GameEngine.Instance.Game.Display.Quality);
		game.Stop();
	}
	[Fact]
	public void SelectorWithNoValueYetIsActivatedAndKeepsNone()
	{
		GameHarness game = GameHarness.Start();
		// The selector is built on label 64 without any value list given.
		EnumSelector selector = new EnumSelector(SkinLayout.Instance, 64u);
		selector.Activate();
		Assert.Null(selector.CurrentValue);
		game.Stop();
	}
	[Fact]
	public void MainMenuPlaysResumesEndsTheGameAndOpensLinksAndConsole()
	{
		GameHarness game = GameHarness.Start();
		GameEngine.Instance.Profiles.Create("Ann");
		game.Frames(60);
		ComponentHub hub = ComponentHub.Instance;
		ResultsScreen menu = hub.ResultsScreen;
		// A fade speed of 0 switches at once; going back through label 5 then makes the main menu
		// current.
		GameEngine.Instance.ScreenManager.SwitchTo(hub.ExtraMenu, 0f, 0f);
		game.TapChild(hub.ExtraMenu, Child(hub.ExtraMenu, 5u), framesAfter: 60);
		Assert.Same(menu, game.Current);
		Assert.Equal("Profile: Ann", ChildOf<LabelElement>(menu).Text.ToString());
		// The third scalable child is disabled at this point, before any game has been started.
		Assert.False(ChildOf<ScalableWidget>(menu, 2).IsEnabled);

		game.TapChild(menu, Child(menu, 33u), framesAfter: 60);
		Assert.Same(hub.StartStopScreen, game.Current);
		Assert.True(GameSession.Instance.IsRunning);
		game.TapWidget((Widget)Field(hub.StartStopScreen, "pauseButton"), framesAfter: 60);
		Assert.Same(menu, game.Current);
		game.TapChild(menu, Child(menu, 34u), framesAfter: 60);
		Assert.Same(hub.StartStopScreen, game.Current);
		game.TapWidget((Widget)Field(hub.StartStopScreen, "pauseButton"), framesAfter: 60);

		// Label 29 asks for confirmation: the second button keeps the session, and the first ends
		// it and opens SaveSlotMenu.
		game.TapChild(menu, Child(menu, 29u), framesAfter: 60);
		Assert.True(menu.IsDialogOpen);
		TapDialog(game, 1);
		Assert.False(menu.IsDialogOpen);
		Assert.True(GameSession.Instance.IsRunning);
		game.TapChild(menu, Child(menu, 29u), framesAfter: 60);
		TapDialog(game, 0);
		Assert.False(GameSession.Instance.IsRunning);
		Assert.Same(hub.SaveSlotMenu, game.Current);

		GameEngine.Instance.ScreenManager.SwitchTo(menu, 0f, 0f);
		game.Frames(2);
		// After the game ends, the same child is disabled again.
		Assert.False(ChildOf<ScalableWidget>(menu, 2).IsEnabled);
		game.TapChild(menu, Child(menu, 36u), framesAfter: 60);
		Assert.True(menu.IsDialogOpen);
		TapDialog(game, 1);
		Assert.Same(menu, game.Current);
		// Answering no to label 36's exit confirm keeps the activity running.
		Assert.False(game.Activity.IsFinishing);

		object toolbar = Field(menu, "optionsMenu");
		Widget facebook = (Widget)Field(toolbar, "leaderboardButton");
		game.TouchDown(ScreenX(facebook.ScreenX + facebook.Width / 2f), ScreenY(facebook.ScreenY + facebook.Height / 2f));
		game.Frames(1);
		// The press starts on a link button but is released elsewhere, so no intent may be
		// started.
		game.TouchMove(300f, 500f);
		game.Frames(1);
		game.TouchUp(300f, 500f);
		game.Frames(60);
		Assert.Empty(game.Activity.StartedIntents);
		foreach (string button in new[] { "leaderboardButton", "achievementsButton", "moreGamesButton" })
			game.TapWidget((Widget)Field(toolbar, button), framesAfter: 60);
		// Each of the three link buttons starts one intent, in the order tapped.
		Assert.Equal(new[] { "http://www.facebook.com/SampleGames", "http://twitter.com/SampleGames", "http://blog.samplegames.example/" },
			System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(game.Activity.StartedIntents, i => i.Data.ToString())));
		game.TapWidget((Widget)Field(toolbar, "gaugeButton"), framesAfter: 60);
		Assert.Same(hub.NameEntryScreen, game.Current);
		GameEngine.Instance.ScreenManager.SwitchTo(menu, 0f, 0f);
		game.Frames(2);
		// The console button switches the engine to its primary view.
		game.TapWidget(((SimpleEngineDotNet.Forms.GameForms.ConsoleButtonPanel)Field(toolbar, "consolePanel")).ConsoleButton, framesAfter: 60);
		Assert.True(GameEngine.Instance.IsPrimaryView);
		game.Stop();
	}
	[Fact]
	public void ModeListPagesFiveAtATimeAndAHeldArrowKeyMovesTheFocusedSlider()
	{
		GameHarness game = GameHarness.Start();
		// At 1920x1080 more modes are offered than fit on one page, so the list has two pages.
		game.View.Layout(1920, 1080);
		ItemPickerScreen screen = ComponentHub.Instance.ItemPickerScreen;
		GameEngine.Instance.ScreenManager.SwitchTo(screen, screen.DefaultFadeSpeed, screen.DefaultPercent);
		game.Frames(60);
		Assert.Equal(5, Modes(screen).Length);
		game.TapChild(screen, ChildOf<EnumSelector>(screen), framesAfter: 60);
		Assert.Equal(3, Modes(screen).Length);
		game.TapChild(screen, ChildOf<EnumSelector>(screen), framesAfter: 60);
		Assert.Equal(ResultRank.All, ChildOf<EnumSelector>(screen).CurrentValue);
		string[] first = Modes(screen);
		ArrowButton previous = ChildOf<ArrowButton>(screen), next = ChildOf<ArrowButton>(screen, 1);
		Assert.Equal(5, first.Length);
		Assert.False(previous.IsEnabled);
		Assert.True(next.IsEnabled);
		game.TapChild(screen, next, framesAfter: 60);
		string[] second = Modes(screen);
		Assert.Equal(3, second.Length);
		// The second page holds the remaining three modes and none of the first page's.
		Assert.Empty(System.Linq.Enumerable.Intersect(first, second));
		Assert.True(previous.IsEnabled);
		Assert.False(next.IsEnabled);
		game.TapChild(screen, previous, framesAfter: 60);
		Assert.Equal(first, Modes(screen));

		Slider scale = ChildOf<Slider>(screen);
		Drag(game, screen, scale, 60f, 0);
		// Keycode 21 is the d-pad left; held for 12 frames it lowers the focused slider by about
		// 10, from 60 to between 49 and 51.
		game.KeyDown(21);
		game.Frames(12);
		game.KeyUp(21);
		game.Frames(2);
		Assert.InRange(scale.Percent, 49f, 51f);
		// The scale takes the slider's value cut to an integer.
		Assert.Equal((int)scale.Percent, GameEngine.Instance.Game.ScalePercent);
		game.Stop();
	}
	[Fact]
	public void ConfirmDialogWaitsAndTakesOnlyAButtonPressedAndReleasedOnItOnceOpenThenYesLeavesTheApp()
	{
		GameHarness game = GameHarness.Start();
		game.Frames(60);
		ResultsScreen menu = ComponentHub.Instance.ResultsScreen;
		ChildWidget exit = Child(menu, 36u);
		game.TapChild(menu, exit);
		float[] yes = DialogButton(0), no = DialogButton(1);
		// This press and release comes while the dialog is still opening, so it is ignored and the
		// dialog stays open.
		game.TouchDown(no[0], no[1]);
		game.Frames(1);
		game.TouchUp(no[0], no[1]);
		Assert.True(menu.IsDialogOpen);
		// The exit confirm has no timeout: 1200 frames (20 s) later it is still open.
		game.Frames(1200);
		game.TouchDown(yes[0], yes[1]);
		game.Frames(1);
		game.TouchMove(no[0], no[1]);
		game.Frames(1);
		// Pressed on yes and released on no, which counts as neither, so the dialog stays open.
		game.TouchUp(no[0], no[1]);
		game.Frames(1);
		Assert.True(menu.IsDialogOpen);
		TapDialog(game, 1);
		Assert.False(menu.IsDialogOpen);
		Assert.Same(menu, game.Current);
		Assert.False(game.Activity.IsFinishing);
		game.TapChild(menu, exit, framesAfter: 60);
		TapDialog(game, 0);
		// Yes on the exit confirm finishes the activity.
		Assert.True(game.Activity.IsFinishing);
		game.Stop();
	}
	[Fact]
	public void AboutShowsTheVersionAndPagesItsTextsEveryNineSeconds()
	{
		GameHarness game = GameHarness.Start();
		game.Frames(60);
		ComponentHub hub = ComponentHub.Instance;
		game.TapChild(hub.ResultsScreen, Child(hub.ResultsScreen, 35u), framesAfter: 60);
		// Label 51 in ExtraMenu opens the about text, which is held by DifficultyScreen.
		game.TapChild(hub.ExtraMenu, Child(hub.ExtraMenu, 51u), framesAfter: 60);
		Assert.Same(hub.DifficultyScreen, game.Current);
		PagedTextBox text = ChildOf<PagedTextBox>(hub.DifficultyScreen);
		Assert.StartsWith("Retro Rat Race, version " + GameEngine.Instance.Settings.VersionMajor, text.Text.ToString());
		game.Frames(9 * 60);
		// Pages change every 9 seconds (540 frames): second comes label 68, then the first of the
		// lines GetTextLines returns.
		Assert.Equal(Label(68u), text.Text.ToString());
		game.Frames(9 * 60);
		Assert.Equal(GameEngine.Instance.Settings.GetTextLines(100u, 75u)[0], text.Text.ToString());
		game.TapChild(hub.DifficultyScreen, Child(hub.DifficultyScreen, 5u), framesAfter: 60);
		Assert.Same(hub.ExtraMenu, game.Current);
		game.TapChild(hub.ExtraMenu, Child(hub.ExtraMenu, 51u), framesAfter: 60);
		// Opening the screen again starts its pages over at the version line.
		Assert.StartsWith("Retro Rat Race, version ", text.Text.ToString());
		game.Stop();
	}
}
}
