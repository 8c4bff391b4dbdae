using System;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace RetroRatRace.Tests
{
// The developer console (MenuPanel): opened from the main menu's console button (GameEngine.Tick) or Back
// (GameEngine.ToggleConsole), lines typed into its command line run as commands whose output goes to the log.
public class ConsoleTests
{
	// Screen pixels (1280x720) of the main menu's console button (left edge, vertically centred) and of the console
	// bar's three buttons (top right: run the line, help, cancel).
	const float ConsoleButtonX = 12f, ConsoleButtonY = 360f;
	const float RunButtonX = 1172f, HelpButtonX = 1214f, CancelButtonX = 1256f, BarButtonY = 23f;

	static void Enter(GameHarness game, string line)
	{
		game.Type(line);
		// 66 is Android's Enter key code (4 is Back, 19 Up, 20 Down).
		game.Key(66);
	}

	static string Log
	{
		get { return Logger.Instance.Buffer.ToString(); }
	}

	[Fact]
	public void ConsoleButtonOpensConsoleOverMainMenuRunsTypedCommandsAndBackReturns()
	{
		GameHarness game = GameHarness.Start();
		// Settle lets the opening transition finish before Current is read.
		game.Settle();
		GameScreen mainMenu = game.Current;
		Assert.IsType<ResultsScreen>(mainMenu);

		game.Tap(ConsoleButtonX, ConsoleButtonY);
		game.Settle();
		Assert.IsType<MenuPanel>(game.Current);
		Assert.Same(mainMenu, game.Current.PreviousScreen);
		Assert.Equal(100f, mainMenu.TransitionPercent);   // the menu stays shown under the overlay

		Enter(game, "help");
		Assert.Contains("Available Console Commands:", Log);
		Assert.Contains("\nlist fonts\tList all fonts\n", Log);
		Assert.Contains("\ndead rat\tRat Dead state\n", Log);

		// the command line was emptied by Enter: this line runs on its own
		Enter(game, "list levels");
		Assert.Contains("\nLevel Defs\n\t0.\ttrue\n", Log);
		Enter(game, "list music");
		Assert.Contains("\nMusic\n", Log);

		// Back closes the console and returns to the screen under it.
		game.Key(4);
		game.Settle();
		Assert.Same(mainMenu, game.Current);
		Assert.Equal(100f, mainMenu.TransitionPercent);
	}

	[Fact]
	public void BackOpensConsoleWhoseButtonsRunTheLineShowHelpAndCancel()
	{
		GameHarness game = GameHarness.Start();
		game.Settle();
		GameScreen mainMenu = game.Current;

		game.Key(4);
		game.Settle();
		Assert.IsType<MenuPanel>(game.Current);

		game.Type("list fonts");
		game.Tap(RunButtonX, BarButtonY);
		Assert.Contains("\n\tfont\tPoints\n\t0.\t", Log);

		game.Tap(HelpButtonX, BarButtonY);
		Assert.Contains("Available Console Commands:", Log);

		game.Tap(CancelButtonX, BarButtonY);
		game.Settle();
		Assert.Same(mainMenu, game.Current);
	}

	[Fact]
	public void LinesRunOnlyWhenTheirKeywordsMatchWholeIgnoringCase()
	{
		GameHarness game = GameHarness.Start();
		game.Settle();
		game.Key(4);
		game.Settle();

		Enter(game, "nosuch thing");
		// An unrecognised line is echoed upper-cased.
		Assert.Contains("\nUnrecognised Command: NOSUCH THING\n\nType help or <enter> for a list of commands.\n", Log);

		// a command without arguments takes no more words; one with arguments passes them on
		Enter(game, "list levels now");
		Assert.Contains("Unrecognised Command: LIST LEVELS NOW", Log);
		Assert.DoesNotContain("Level Defs", Log);
		// The double space still gives two arguments, echoed tab-separated.
		Enter(game, "Achievements of  rat");
		Assert.Contains("\nCommand: Achievements\tof\trat\n", Log);
		// "LD" matches the lower-case keyword, since matching ignores case.
		Enter(game, "LD TimeTricks");
		Assert.Contains("\nAssembly Details\tRetroRatRace, Version=", Log);

		// Enter on an empty line only prints the prompt.
		game.Key(66);
		Assert.EndsWith("\nType a command and press enter.\n", Log);
	}

	// The log is drawn bottom-up from its newest line; a drag down or the Up key shows older lines, never past either end.
	[Fact]
	public void LogScrollsByDragAndArrowKeysWithinItsLength()
	{
		GameHarness game = GameHarness.Start();
		game.Settle();
		game.Key(4);
		game.Settle();
		// scrollOffset is private, so it is read by reflection.
		Func<float> scrolled = () => (float)GameHarness.Field(game.Current, "scrollOffset");
		Enter(game, "list music");

		game.TouchDown(640f, 500f);
		game.Frames(1);
		game.TouchMove(640f, 590f);
		game.Frames(2);
		game.TouchUp(640f, 590f);
		game.Frames(1);
		// A 90-pixel drag (500 to 590) on the 720-pixel-high screen scrolls 90 * 200 / 720 = 25.
		Assert.Equal(90f * 200f / 720f, scrolled(), 3);

		game.KeyDown(20);
		game.Frames(60);
		game.KeyUp(20);
		game.Frames(1);
		// 60 frames of Down go back past the newest line and stop at 0.
		Assert.Equal(0f, scrolled());

		game.KeyDown(19);
		game.Frames(600);
		game.KeyUp(19);
		game.Frames(1);
		float oldest = scrolled();
		// Holding Up scrolls further than the drag did, so the oldest line lies beyond 25.
		Assert.True(oldest > 25f);
		game.KeyDown(19);
		game.Frames(10);
		game.KeyUp(19);
		game.Frames(1);
		// Ten more frames of Up don't scroll past the oldest line.
		Assert.Equal(oldest, scrolled());

		Enter(game, "ld timetricks");
		// Running a command jumps back to the newest line.
		Assert.Equal(0f, scrolled());
	}

	[Fact]
	public void EditCommandWithoutTheServiceLogsTheFailure()
	{
		GameHarness game = GameHarness.Start();
		game.Settle();
		game.Key(4);
		game.Settle();

		// the game's proxy is a loopback port nobody listens on
		TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
		closed.Start();
		int port = ((IPEndPoint)closed.LocalEndpoint).Port;
		closed.Stop();
		IWebProxy old = WebRequest.DefaultWebProxy;
		WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
		try
		{
			Enter(game, "edit config");
		}
		finally
		{
			WebRequest.DefaultWebProxy = old;
		}
		Assert.Contains("\nException caught,\n", Log);
		Assert.DoesNotContain("Upload received.", Log);
		Assert.IsType<MenuPanel>(game.Current);

		Enter(game, "edit powerups");
		Assert.EndsWith("\nEmpty <pmxml/>\n", Log);
	}
}
}
