using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;
using static RetroRatRace.Tests.GameHarness;

namespace RetroRatRace.Tests
{
// Issue 11: messages to the web service (NameEntryScreen → Network.SendMessage → FormPoster), the online name
// (CreateProfileScreen → InputState.TryCreateProfile) and the toolbar's links. The game's URLs stay
// http://messaging.example/...; each test points the game's HTTP stack at loopback through WebRequest.DefaultWebProxy
// (what http_proxy sets for a run), so nothing leaves the machine.
public class NetworkTests : IDisposable
{
	/// <summary>
	/// DefaultWebProxy is process-wide, so it is restored in Dispose for the tests that follow.
	/// </summary>
	readonly IWebProxy oldProxy = WebRequest.DefaultWebProxy;
	/// <summary>
	/// Port 0 lets the system pick a free port, read back from LocalEndpoint after Start.
	/// </summary>
	readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

	public NetworkTests()
	{
		listener.Start();
		// Through a proxy, the request line carries the absolute URL, which the tests check.
		WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
	}

	public void Dispose()
	{
		WebRequest.DefaultWebProxy = oldProxy;
		listener.Stop();
	}

	// What ServeOne took in: the request line and the form, decoded (done when Thread has ended).
	sealed class Served
	{
		public Thread Thread;
		public string RequestLine;
		public readonly Dictionary<string, string> Form = new Dictionary<string, string>();
	}

	// Answers the next request with 200, on a thread of its own.
	Served ServeOne()
	{
		Served served = new Served();
		served.Thread = new Thread(() => {
			try {
				using (TcpClient client = listener.AcceptTcpClient())
				using (NetworkStream stream = client.GetStream()) {
					// A read that stalls past 5 s ends the thread with an IOException, which is
					// caught below, instead of hanging Join.
					client.ReceiveTimeout = 5000;
					StreamReader reader = new StreamReader(stream, Encoding.ASCII);
					served.RequestLine = reader.ReadLine();
					int length = 0;
					for (string line = reader.ReadLine(); line != ""; line = reader.ReadLine())
						if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
							length = int.Parse(line.Substring(15).Trim());
					char[] body = new char[length];
					// Read may return fewer characters than asked, so it is repeated until the
					// whole body is in.
					for (int read = 0; read < length; )
						read += reader.Read(body, read, length - read);
					// Content-Length 2 matches the "ok" body.
					byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\nok");
					stream.Write(answer, 0, answer.Length);
					// Form is filled after the answer is written; tests read it only after Join.
					foreach (string field in new string(body).Split('&')) {
						string[] pair = field.Split('=');
						served.Form[WebUtility.UrlDecode(pair[0])] = WebUtility.UrlDecode(pair[1]);
					}
				}
			} catch (Exception e) when (e is SocketException || e is IOException) {
				// the listener stopped, or the request was cut short: the test sees what came (or a null RequestLine)
			}
		});
		// A background thread still blocked in AcceptTcpClient does not keep the test process
		// alive.
		served.Thread.IsBackground = true;
		served.Thread.Start();
		return served;
	}

	static void TapToolbar(GameHarness game, string icon)
	{
		game.TapWidget((Widget)Field(Field(ComponentHub.Instance.ResultsScreen, "optionsMenu"), icon));
		game.Settle();
	}

	// The text of the dialog the screen shows (its Binding field), or null when none is open.
	static string Shown(WidgetContainer screen, string dialog)
	{
		return screen.IsDialogOpen ? Field(Field(screen, dialog), "text").ToString() : null;
	}

	[Fact]
	public void TypedMessageReachesTheServiceWithItsFieldsDecoded()
	{
		GameHarness game = GameHarness.Start();
		game.Settle();
		TapToolbar(game, "gaugeButton");
		Assert.IsType<NameEntryScreen>(game.Current);

		Served sent = ServeOne();
		// The text holds '&', '=' and '%', so it only arrives intact if the form was encoded and
		// decoded.
		game.Type("Hi rat & co = 100%");
		game.Key(66);
		Assert.True(sent.Thread.Join(10000));
		Assert.Equal("POST http://messaging.example/appmsg/msgsender.php HTTP/1.1", sent.RequestLine);
		Dictionary<string, string> form = sent.Form;
		Assert.Equal("Hi rat & co = 100%", form["name"]);
		Assert.Equal("1", form["ty_pe_id"]);
		Assert.Equal("RetroRatRace", form["AppName"]);
		Assert.Equal(typeof(GameEngine).Assembly.GetName().Version.ToString(), form["AppVer"]);
		Assert.Equal(game.Activity.PackageName, form["AppPn"]);
		Assert.Equal("320", form["Dpi"]);
		Assert.True(game.RunUntil(() => game.Current is ResultsScreen));

		// the console's upload goes to the other page, with the device's names in lower case and the text
		sent = ServeOne();
		Assert.True(GameEngine.Instance.Network.SendData("edit\tlevels", "line 1\nline 2"));
		Assert.True(sent.Thread.Join(10000));
		Assert.Equal("POST http://messaging.example/appmsg/appdatasender.php HTTP/1.1", sent.RequestLine);
		Assert.Equal("edit\tlevels", sent.Form["name"]);
		Assert.Equal("line 1\nline 2", sent.Form["hypertext"]);
		Assert.Equal("320", sent.Form["dpi"]);
	}

	[Fact]
	public void EmptyOrUnsentMessageShowsItsNoteAndStays()
	{
		GameHarness game = GameHarness.Start();
		game.Settle();
		TapToolbar(game, "gaugeButton");
		NameEntryScreen screen = ComponentHub.Instance.NameEntryScreen;

		// An empty message shows note 26, and the next key closes it.
		game.Key(66);
		game.Frames(30);
		Assert.Equal(Label(26), Shown(screen, "messageDialog"));
		game.Key(66);
		game.Frames(30);
		Assert.Null(Shown(screen, "messageDialog"));

		// nobody listens on the proxy's port: the failure is logged and the note says so
		listener.Stop();
		game.Type("hello");
		game.Key(66);
		game.Frames(30);
		Assert.Equal(Label(27), Shown(screen, "messageDialog"));
		Assert.Contains("Exception caught,\nConnection refused", Logger.Instance.Buffer.ToString());
		Assert.Same(screen, game.Current);
	}

	[Fact]
	public void OnlineNameKeepsAllowedCharactersAndIsSaved()
	{
		GameHarness game = GameHarness.Start();
		game.Settle();
		GameEngine.Instance.Profiles.Create("Ratty");
		ComponentHub.Instance.ExtrasScreen.Flash();
		game.Settle();
		game.TapChild("optionsButton");
		CreateProfileScreen screen = ComponentHub.Instance.CreateProfileScreen;
		Assert.Same(screen, game.Current);
		TextBoxElement box = (TextBoxElement)Field(screen, "nameBox");

		// Before a name is saved the input state is not connected, and confirming an empty box
		// shows error 73.
		Assert.False(GameEngine.Instance.InputState.IsConnected);
		game.Key(66);
		game.Frames(30);
		Assert.Equal(Label(73), Shown(screen, "errorDialog"));
		game.Key(66);
		game.Frames(30);

		// Paste puts in the suggested name (the loaded profile's); typing keeps only the allowed characters, up to 20
		game.TapChild("suggestButton");
		Assert.Equal("Ratty", box.Text);
		game.Type("#!_2é and more text");
		// '#', '!' and 'é' are dropped. "Ratty" plus 15 typed characters reaches the limit of 20,
		// so the final 't' is cut.
		Assert.Equal("Ratty_2 and more tex", box.Text);
		// Ctrl+V pastes too, on the key going down (its release would type "v": the stand-in's key events carry no Ctrl)
		game.KeyDown(113);
		game.KeyDown(50);
		Assert.Equal("Ratty", box.Text);
		game.KeyUp(113);
		game.Key(66);
		game.Frames(30);
		Assert.Equal(Label(72), Shown(screen, "successDialog"));
		game.Key(66);
		Assert.True(game.RunUntil(() => game.Current is ResultsScreen));
		Assert.True(GameEngine.Instance.InputState.IsConnected);
		Assert.Equal("Ratty", GameEngine.Instance.Progress.ReadString("OnlineName"));
	}
}
}
