using System;
using System.IO;
using System.Linq;
using System.Reflection;
using RetroRatRace.GameWorld.Entities.ResultsIntermission;
using Xunit;

namespace RetroRatRace.Tests
{
// Profiles (issue 6): SaveSlotMenu lists, loads and deletes them; CreateFolderPanel and RenameFolderPanel make and rename them;
// ScreenResources keeps each one as a folder under profiles/ in the files folder, with its settings and its progress.
public class ProfileTests
{
	static ComponentHub Hub { get { return ComponentHub.Instance; } }

	// Taps child i of the screen in front, then lets the next screen fade in.
	static void Tap(GameHarness game, uint i)
	{
		WidgetContainer menu = (WidgetContainer)game.Current;
		ChildWidget c = menu.GetChild(i);
		IBounds b = GameEngine.Instance.Game.Bounds;
		float x = menu.ResolvedX + c.OffsetX + c.Width / 2, y = menu.ResolvedY + c.OffsetY + c.Height / 2;
		game.Tap((x - b.Left) * 720 / b.Height, (y - b.Top) * 720 / b.Height);
		game.RunUntil(() => !GameEngine.Instance.ScreenManager.IsCharging);
		game.Frames(20);
	}

	// The text of the message the screen in front shows ("" if none).
	static string Message(GameHarness game)
	{
		Binding dialog = (Binding)typeof(IInputSink).GetField("dialog", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game.Current);
		return dialog == null ? "" : typeof(Binding).GetField("text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog).ToString();
	}

	// Enter on the open message once it has opened: its first button
	static void Enter(GameHarness game)
	{
		game.Frames(20);
		game.Key(66);
	}

	static string Label(uint id)
	{
		return GameEngine.Instance.TouchInput.BuildLabel(id).ToString();
	}

	static string Header()
	{
		return ((LabelElement)Hub.BrakeControl.GetChild(0)).Text.ToString();
	}

	static string NameField(GameHarness game)
	{
		return ((TextBox2)((WidgetContainer)game.Current).GetChild(2)).Text;
	}

	[Fact]
	public void StartChoiceAndErrorPaths()
	{
		string files = Path.Combine(Path.GetTempPath(), "rrr-test-" + Guid.NewGuid().ToString("N"));
		foreach (string name in new[] { "A1", "B2", "C3", "D4", "E5" })
			Directory.CreateDirectory(Path.Combine(files, "profiles", name));
		GameHarness game = GameHarness.Start(files, false);
		Assert.True(game.RunUntil(() => game.Current == Hub.BonusTimer && !GameEngine.Instance.ScreenManager.IsCharging));
		Assert.False(GameEngine.Instance.ScreenStack.IsOpen);

		Tap(game, 9);                       // New with five profiles
		Assert.Equal(Label(17), Message(game));
		Enter(game);

		Tap(game, 2);                       // A1 selected, then its folder goes away
		Directory.Delete(Path.Combine(files, "profiles", "A1"));
		Tap(game, 8);                       // load throws
		Assert.Equal(Label(20), Message(game));
		Assert.Contains("Profile not found: A1", Logger.Instance.Buffer.ToString());
		Enter(game);
		Tap(game, 11);                      // delete fails
		Enter(game);
		Assert.Equal(Label(14), Message(game));
		Enter(game);

		Tap(game, 3);                       // B2: rename to a name that exists
		Tap(game, 10);
		Assert.Equal("B2", NameField(game));
		game.Key(67);
		game.Key(67);
		game.Type("c3");
		Tap(game, 4);
		Assert.Equal(Label(16), Message(game));
		Enter(game);
		Tap(game, 5);                       // Cancel
		Assert.Same(Hub.BonusTimer, game.Current);

		Tap(game, 9);
		Tap(game, 4);                       // empty name
		Assert.Equal(Label(13), Message(game));
		Enter(game);
		game.Type("D4");                    // a name that exists
		Tap(game, 4);
		Assert.Equal(Label(15), Message(game));
		Enter(game);
		game.Key(67);
		game.Key(67);
		game.Type("a$b/c.d:e f-g_h0123456789XYZ");
		Assert.Equal("abcde f-g_h012345678", NameField(game));
		Assert.Equal(new[] { "B2", "C3", "D4", "E5" }, Directory.GetDirectories(Path.Combine(files, "profiles")).Select(Path.GetFileName).OrderBy(n => n));
	}

	[Fact]
	public void ProfileMadeRenamedLoadedAndDeletedThroughThePanels()
	{
		GameHarness game = GameHarness.Start();
		game.RunUntil(() => !GameEngine.Instance.ScreenManager.IsCharging);
		string profiles = Path.Combine(game.FilesPath, "profiles");
		Assert.Equal(Label(28), Header());

		Tap(game, 1);                       // main menu: Change profile
		Assert.Same(Hub.BonusTimer, game.Current);
		Tap(game, 9);                       // New
		Tap(game, 6);                       // Skip (no profiles yet)
		Assert.Same(Hub.BrakeControl, game.Current);
		Tap(game, 1);
		Tap(game, 9);
		Assert.Same(Hub.ScoreBoard, game.Current);
		game.Type("Alice");
		Tap(game, 4);                       // OK: made and loaded
		Assert.Same(Hub.BrakeControl, game.Current);
		Assert.Equal(Label(28) + "Alice", Header());
		Assert.True(Directory.Exists(Path.Combine(profiles, "Alice")));
		GameEngine.Instance.HostView.MusicVolume = 40f;
		ProgressStore.Instance.SetMedal(Level.LevelId.First, "city", Medal.Gold);

		Tap(game, 1);
		Tap(game, 10);                      // Rename (Alice is selected)
		Assert.Equal("Alice", NameField(game));
		for (int i = 0; i < 5; i++)
			game.Key(67);
		game.Type("Bob");
		Tap(game, 4);
		Assert.Same(Hub.BonusTimer, game.Current);
		Assert.Equal(new[] { "Bob" }, Directory.GetDirectories(profiles).Select(Path.GetFileName));
		Assert.Equal("Bob", GameEngine.Instance.ScreenStack.CurrentLevelName);

		Tap(game, 9);
		game.Type("Carl");
		Tap(game, 4);
		Assert.Equal(Label(28) + "Carl", Header());
		Assert.NotEqual(40f, GameEngine.Instance.HostView.MusicVolume);
		Assert.Equal(Medal.None, ProgressStore.Instance.GetMedal(Level.LevelId.First, "city"));

		Tap(game, 1);
		Tap(game, 2);                       // slot Bob
		Tap(game, 8);                       // OK: load
		Assert.Equal(Label(28) + "Bob", Header());
		Assert.Equal(40f, GameEngine.Instance.HostView.MusicVolume);
		Assert.Equal(Medal.Gold, ProgressStore.Instance.GetMedal(Level.LevelId.First, "city"));

		Tap(game, 1);
		Tap(game, 3);                       // slot Carl
		Tap(game, 11);                      // Delete
		Assert.Equal(Label(12), Message(game));
		Enter(game);                        // Yes
		Assert.False(Directory.Exists(Path.Combine(profiles, "Carl")));

		game = game.Restart();              // one profile: loaded at start
		Assert.Equal(Label(28) + "Bob", Header());
		Assert.Equal(40f, GameEngine.Instance.HostView.MusicVolume);
		Assert.Equal(Medal.Gold, ProgressStore.Instance.GetMedal(Level.LevelId.First, "city"));
		Assert.True(File.Exists(Path.Combine(profiles, "Bob", "config.txt")) && File.Exists(Path.Combine(profiles, "Bob", "progress.txt")));
	}
}
}
