/*
 * Drives the profile menus through the harness by tapping children by index and typing, then
 * checks the message labels shown, the log, the main menu's header and the folders under
 * profiles/. The first test starts on a temp files folder seeded with five profile folders and
 * walks through the refusals and failures. The second starts empty and makes, renames, loads and
 * deletes profiles. It checks that music volume and medals belong to whichever profile is loaded
 * and that they survive a restart.
 */
using System;
using System.IO;
using System.Linq;
using RetroRatRace.GameWorld.Entities.ResultsIntermission;
using Xunit;
using static RetroRatRace.Tests.GameHarness;

namespace RetroRatRace.Tests
{
// Profiles (issue 6): SaveSlotMenu lists, loads and deletes them; CreateFolderPanel and RenameFolderPanel make and rename them;
// ScreenResources keeps each one as a folder under profiles/ in the files folder, with its settings and its progress.
public class ProfileTests
{
	static ComponentHub Hub { get { return ComponentHub.Instance; } }

	static string Header()
	{
		// The main menu's first child is the header label; with no profile loaded it reads
		// Label(28) alone, and the loaded profile's name is appended after it.
		return ((LabelElement)Hub.ResultsScreen.GetChild(0)).Text.ToString();
	}

	static string NameField(GameHarness game)
	{
		// On the create and rename panels the third child is the name box.
		return ((TextBoxElement)((WidgetContainer)game.Current).GetChild(2)).Text;
	}

	[Fact]
	public void StartChoiceAndErrorPaths()
	{
		// A fresh folder for each run, so the five seeded profiles are the only ones present.
		string files = Path.Combine(Path.GetTempPath(), "rrr-test-" + Guid.NewGuid().ToString("N"));
		foreach (string name in new[] { "A1", "B2", "C3", "D4", "E5" })
			Directory.CreateDirectory(Path.Combine(files, "profiles", name));
		GameHarness game = GameHarness.Start(files, false);
		Assert.True(game.RunUntil(() => game.Current == Hub.SaveSlotMenu && !GameEngine.Instance.ScreenManager.IsFading));
		Assert.False(GameEngine.Instance.Profiles.IsOpen);

		game.TapChild(9);                   // New with five profiles
		Assert.Equal(Label(17), game.Message());
		game.AnswerMessage();

		game.TapChild(2);                   // A1 selected, then its folder goes away
		Directory.Delete(Path.Combine(files, "profiles", "A1"));
		game.TapChild(8);                   // load throws
		Assert.Equal(Label(20), game.Message());
		Assert.Contains("Profile not found: A1", Logger.Instance.Buffer.ToString());
		game.AnswerMessage();
		// The first AnswerMessage answers the delete question, and the note about the failure
		// follows it.
		game.TapChild(11);                  // delete fails
		game.AnswerMessage();
		Assert.Equal(Label(14), game.Message());
		game.AnswerMessage();

		game.TapChild(3);                   // B2: rename to a name that exists
		game.TapChild(10);
		Assert.Equal("B2", NameField(game));
		game.Key(67);
		game.Key(67);
		// Two Key(67) presses empty "B2", and the lower-case "c3" is still refused as the existing
		// C3.
		game.Type("c3");
		game.TapChild(4);
		Assert.Equal(Label(16), game.Message());
		game.AnswerMessage();
		game.TapChild(5);                   // Cancel
		Assert.Same(Hub.SaveSlotMenu, game.Current);

		game.TapChild(9);
		game.TapChild(4);                   // empty name
		Assert.Equal(Label(13), game.Message());
		game.AnswerMessage();
		game.Type("D4");                    // a name that exists
		game.TapChild(4);
		Assert.Equal(Label(15), game.Message());
		game.AnswerMessage();
		game.Key(67);
		game.Key(67);
		game.Type("a$b/c.d:e f-g_h0123456789XYZ");
		// The characters $, /, . and : are dropped, while letters, digits, space, - and _ stay.
		// Input stops at 20 characters, so the tail "9XYZ" is lost.
		Assert.Equal("abcde f-g_h012345678", NameField(game));
		// A1's folder is gone, and none of the refused or failed steps made a folder.
		Assert.Equal(new[] { "B2", "C3", "D4", "E5" }, Directory.GetDirectories(Path.Combine(files, "profiles")).Select(Path.GetFileName).OrderBy(n => n));
	}

	[Fact]
	public void ProfileMadeRenamedLoadedAndDeletedThroughThePanels()
	{
		GameHarness game = GameHarness.Start();
		game.Settle();
		string profiles = Path.Combine(game.FilesPath, "profiles");
		Assert.Equal(Label(28), Header());

		game.TapChild(1);                   // main menu: Change profile
		Assert.Same(Hub.SaveSlotMenu, game.Current);
		game.TapChild(9);                   // New
		game.TapChild(6);                   // Skip (no profiles yet)
		Assert.Same(Hub.ResultsScreen, game.Current);
		game.TapChild(1);
		game.TapChild(9);
		Assert.Same(Hub.CreateFolderPanel, game.Current);
		game.Type("Alice");
		game.TapChild(4);                   // OK: made and loaded
		Assert.Same(Hub.ResultsScreen, game.Current);
		Assert.Equal(Label(28) + "Alice", Header());
		Assert.True(Directory.Exists(Path.Combine(profiles, "Alice")));
		// Both values are set while Alice is loaded, so later steps can tell whose settings and
		// progress are in use.
		GameEngine.Instance.Audio.MusicVolume = 40f;
		ProgressStore.Instance.SetMedal(Level.LevelId.First, "city", Medal.Gold);

		game.TapChild(1);
		game.TapChild(10);                  // Rename (Alice is selected)
		Assert.Equal("Alice", NameField(game));
		// One Key(67) for each of the five characters of "Alice" empties the field before the new
		// name is typed.
		for (int i = 0; i < 5; i++)
			game.Key(67);
		game.Type("Bob");
		game.TapChild(4);
		Assert.Same(Hub.SaveSlotMenu, game.Current);
		Assert.Equal(new[] { "Bob" }, Directory.GetDirectories(profiles).Select(Path.GetFileName));
		Assert.Equal("Bob", GameEngine.Instance.Profiles.ProfileName);

		game.TapChild(9);
		game.Type("Carl");
		game.TapChild(4);
		Assert.Equal(Label(28) + "Carl", Header());
		// A new profile starts from default values, not from those of the profile loaded before
		// it.
		Assert.NotEqual(40f, GameEngine.Instance.Audio.MusicVolume);
		Assert.Equal(Medal.None, ProgressStore.Instance.GetMedal(Level.LevelId.First, "city"));

		game.TapChild(1);
		game.TapChild(2);                   // slot Bob
		game.TapChild(8);                   // OK: load
		Assert.Equal(Label(28) + "Bob", Header());
		Assert.Equal(40f, GameEngine.Instance.Audio.MusicVolume);
		Assert.Equal(Medal.Gold, ProgressStore.Instance.GetMedal(Level.LevelId.First, "city"));

		game.TapChild(1);
		game.TapChild(3);                   // slot Carl
		game.TapChild(11);                  // Delete
		Assert.Equal(Label(12), game.Message());
		game.AnswerMessage();               // Yes
		Assert.False(Directory.Exists(Path.Combine(profiles, "Carl")));

		game = game.Restart();              // one profile: loaded at start
		Assert.Equal(Label(28) + "Bob", Header());
		Assert.Equal(40f, GameEngine.Instance.Audio.MusicVolume);
		Assert.Equal(Medal.Gold, ProgressStore.Instance.GetMedal(Level.LevelId.First, "city"));
		// Each profile folder holds its own config.txt and progress.txt, which are read back here
		// after the restart.
		Assert.True(File.Exists(Path.Combine(profiles, "Bob", "config.txt")) && File.Exists(Path.Combine(profiles, "Bob", "progress.txt")));
	}
}
}
