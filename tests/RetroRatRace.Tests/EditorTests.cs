using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace RetroRatRace.Tests
{
public class EditorTests
{
	static object Field(object o, string name)
	{
		for (Type t = o.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
			if (f != null) return f.GetValue(o);
		}
		throw new ArgumentException(name);
	}
	static float Px(float x) { IBounds b = GameEngine.Instance.Game.Bounds; return (x - b.Left) * 720 / b.Height; }
	static float Py(float y) { IBounds b = GameEngine.Instance.Game.Bounds; return (y - b.Top) * 720 / b.Height; }
	static void TapWidget(GameHarness game, Widget w) { game.Tap(Px(w.ScreenX + w.Width / 2), Py(w.ScreenY + w.Height / 2)); game.Frames(2); }
	static void TapChild(GameHarness game, WidgetContainer screen, string field)
	{
		ChildWidget c = (ChildWidget)Field(screen, field);
		game.Tap(Px(screen.ResolvedX + c.OffsetX + c.Width / 2), Py(screen.ResolvedY + c.OffsetY + c.Height / 2));
		game.Frames(2);
	}
	static void Drag(GameHarness game, float x0, float y0, float x1, float y1)
	{
		game.TouchDown(x0, y0); game.Frames(2); game.TouchMove((x0 + x1) / 2, (y0 + y1) / 2); game.Frames(2); game.TouchMove(x1, y1); game.Frames(2); game.TouchUp(x1, y1); game.Frames(2);
	}
	static string Dump(GameHarness game, DocumentHost doc)
	{
		doc.SaveTo(Level.LevelId.Second, "dump");
		return File.ReadAllText(game.FilesPath + "/maps/Second/dump.xml");
	}

	static string Message(GameHarness game)
	{
		Binding dialog = (Binding)typeof(IInputSink).GetField("dialog", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game.Current);
		return dialog == null ? "" : typeof(Binding).GetField("text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog).ToString();
	}
	[Fact]
	public void Probe4()
	{
		GameHarness game = GameHarness.Start();
		game.RunUntil(() => !GameEngine.Instance.ScreenManager.IsCharging);
		MapEditor editor = ComponentHub.Instance.LeftIndicator;
		GameEngine.Instance.ScreenManager.SwitchTo(editor, ComponentHub.Instance.BrakeControl.DefaultFadeSpeed, 0f, false);
		game.RunUntil(() => !GameEngine.Instance.ScreenManager.IsCharging);
		DocumentHost doc = (DocumentHost)Field(editor, "document");
		Drag(game, 700, 200, 800, 200);
		Drag(game, 700, 300, 800, 300);
		Drag(game, 700, 400, 800, 400);
		Console.WriteLine("placed sel " + doc.ReadoutValue);
		TapWidget(game, (Widget)Field(editor, "firstCategory"));
		Console.WriteLine("touch " + GameEngine.Instance.Settings.TouchControls + " tool0 " + ((RadioButton)Field(editor, "signalLabelTool0")).IsSelected);
		Drag(game, 750, 150, 760, 350);
		Console.WriteLine("line select sel " + doc.ReadoutValue);
		game.KeyDown(10); game.Tap(750, 200); game.KeyUp(10); game.Frames(2);
		Console.WriteLine("key3 tap sel " + doc.ReadoutValue);
		game.KeyDown(8); game.Tap(750, 400); game.KeyUp(8); game.Frames(2);
		Console.WriteLine("key1 tap sel " + doc.ReadoutValue);
		game.KeyDown(9); game.Tap(750, 200); game.KeyUp(9); game.Frames(2);
		Console.WriteLine("key2 tap sel " + doc.ReadoutValue);
		game.Tap(750, 200); game.Frames(2);
		Console.WriteLine("plain tap sel " + doc.ReadoutValue);
		TapWidget(game, (Widget)Field(editor, "badgeTool"));
		Console.WriteLine("all sel " + doc.ReadoutValue);
		TapWidget(game, (Widget)Field(editor, "readoutButton"));
		Console.WriteLine("deleted sel " + doc.ReadoutValue + Dump(game, doc));
		TapWidget(game, (Widget)Field(editor, "undoButton"));
		Console.WriteLine("undo sel " + doc.ReadoutValue + Dump(game, doc));
		Drag(game, 750, 300, 850, 350);
		Console.WriteLine("moved sel " + doc.ReadoutValue + Dump(game, doc));
		TapWidget(game, (Widget)Field(editor, "undoButton"));
		Console.WriteLine("undo move " + Dump(game, doc));
		TapWidget(game, (Widget)Field(editor, "helpButton")); game.Frames(5);
		Console.WriteLine("help " + Field(editor, "showHelp"));
		ResultsOverlay ov = (ResultsOverlay)Field(editor, "overlay");
		float ox = ov.OriginX;
		game.KeyDown(22); game.Frames(10); game.KeyUp(22); game.Frames(1);
		Console.WriteLine("pan " + ox + " -> " + ov.OriginX);
		TapWidget(game, (Widget)Field(editor, "playButton")); game.Frames(20);
		Console.WriteLine("play: '" + Message(game) + "'");
		game.Key(66); game.Frames(20);
		TapWidget(game, (Widget)Field(editor, "exitButton")); game.Frames(20);
		Console.WriteLine("exit: '" + Message(game) + "'");
		game.Key(66); game.Frames(60);
		Console.WriteLine("current " + game.Current.TypeName);
	}

	[Fact]
	public void Probe3()
	{
		GameHarness game = GameHarness.Start();
		game.RunUntil(() => !GameEngine.Instance.ScreenManager.IsCharging);
		MapEditor editor = ComponentHub.Instance.LeftIndicator;
		GameEngine.Instance.ScreenManager.SwitchTo(editor, ComponentHub.Instance.BrakeControl.DefaultFadeSpeed, 0f, false);
		game.RunUntil(() => !GameEngine.Instance.ScreenManager.IsCharging);
		DocumentHost doc = (DocumentHost)Field(editor, "document");
		string[][] tools = { new[]{"secondCategory","switchTool","counterTool","timerTool","lightTool"}, new[]{"thirdCategory","zigzagTool","medalTool","textLabelTool","pulseTool"}, new[]{"fourthCategory","amplifierTool","converterTool","signalConverterTool","switchOutputTool","delayTool"}};
		float y = 200;
		foreach (string[] cat in tools)
		{
			TapWidget(game, (Widget)Field(editor, cat[0]));
			for (int t = 1; t < cat.Length; t++)
			{
				TapWidget(game, (Widget)Field(editor, cat[t]));
				game.Tap(900, y); game.Frames(2);
				Drag(game, 700, y, 780, y + 30);
				Console.WriteLine(cat[t] + " sel " + doc.ReadoutValue + " " + doc.Stats);
				y += 25;
			}
		}
		foreach (string coll in new[]{"wires","lines","entities"})
		{
			object c = typeof(Level).GetField(coll, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(doc);
			System.Collections.IDictionary items = (System.Collections.IDictionary)c.GetType().GetProperty("Items", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(c);
			foreach (object e in new System.Collections.ArrayList(items.Values))
				foreach (PropertyInfo p in e.GetType().GetProperties())
				{
					if (p.GetCustomAttribute(typeof(EditorAttribute)) == null) continue;
					object v = p.GetValue(e);
					try {
						if (p.PropertyType.IsEnum) { Array vals = Enum.GetValues(p.PropertyType); p.SetValue(e, vals.GetValue((Array.IndexOf(vals, v) + 1) % vals.Length)); }
						else if (p.PropertyType == typeof(string)) p.SetValue(e, "ab");
						else p.SetValue(e, Convert.ChangeType(Convert.ToDouble(v) + 2, p.PropertyType));
					} catch (Exception ex) { Console.WriteLine(e.GetType().Name + "." + p.Name + ": " + ex.InnerException?.Message); }
				}
		}
		string a = Dump(game, doc);
		Console.WriteLine(a);
		DocumentHost back = new DocumentHost(Level.LevelId.Second, "dump", true);
		back.SaveTo(Level.LevelId.Second, "dump2");
		string b = File.ReadAllText(game.FilesPath + "/maps/Second/dump2.xml");
		Console.WriteLine("same " + (a == b));
		Level2 l2 = new Level2(Level.LevelId.Second, "dump", true);
	}

	[Fact]
	public void Probe()
	{
		GameHarness game = GameHarness.Start();
		game.RunUntil(() => !GameEngine.Instance.ScreenManager.IsCharging);
		MapEditor editor = ComponentHub.Instance.LeftIndicator;
		GameEngine.Instance.ScreenManager.SwitchTo(editor, ComponentHub.Instance.BrakeControl.DefaultFadeSpeed, 0f, false);
		game.RunUntil(() => !GameEngine.Instance.ScreenManager.IsCharging);
		Drag(game, 600, 300, 700, 320);
		DocumentHost doc = (DocumentHost)Field(editor, "document");
		Console.WriteLine("current: " + game.Current?.TypeName + " sel " + doc.ReadoutValue + " stats " + doc.Stats + " mod " + doc.IsModified);
		TapWidget(game, (Widget)Field(editor, "fourthCategory"));
		TapWidget(game, (Widget)Field(editor, "converterTool"));
		Drag(game, 500, 400, 600, 500);
		Console.WriteLine("sel " + doc.ReadoutValue + " stats " + doc.Stats);
		StatusBarPanel panel = (StatusBarPanel)Field(editor, "statusPanel");
		for (uint i = 0; i < ((IWidget)panel).ChildCount; i++) { Widget w = panel.GetItem(i); Console.WriteLine(i + " " + w.GetType().Name + " " + w.ScreenX + "," + w.ScreenY + " " + w.Width + "x" + w.Height + (w is TextBox t ? " '" + t.Text + "'" : "") + (w is TextLabel2 l ? " " + GameEngine.Instance.TouchInput.BuildLabel(l.Value) : "")); }
		TapWidget(game, panel.GetItem(6));
		game.Key(67); game.Key(67); game.Key(67); game.Type("2.5");
		Console.WriteLine("typed: " + ((TextBox)panel.GetItem(6)).Text + " valid " + panel.AllValid + " " + Dump(game, doc));
		game.Key(67); game.Key(67); game.Key(67); game.Type("x");
		Console.WriteLine("typed: " + ((TextBox)panel.GetItem(6)).Text + " valid " + panel.AllValid);
		game.Key(67); game.Type("3");
		TapWidget(game, (Widget)Field(editor, "undoButton"));
		Console.WriteLine("undo: " + Dump(game, doc));
		TapWidget(game, (Widget)Field(editor, "redoButton"));
		Console.WriteLine("redo: " + Dump(game, doc));
		TapWidget(game, (Widget)Field(editor, "saveAsButton")); game.Frames(30);
		Console.WriteLine("current: " + game.Current?.TypeName);
		game.Type("my map"); game.Frames(2);
		TapChild(game, (WidgetContainer)game.Current, "okButton"); game.Frames(30);
		Console.WriteLine("current: " + game.Current?.TypeName + " file " + Field(editor, "fileName") + " mod " + doc.IsModified);
		foreach (string f in Directory.GetFiles(game.FilesPath, "*", SearchOption.AllDirectories)) Console.WriteLine(f);
		TapWidget(game, (Widget)Field(editor, "newButton")); game.Frames(30);
		doc = (DocumentHost)Field(editor, "document");
		Console.WriteLine("new: " + Dump(game, doc) + " file " + Field(editor, "fileName"));
		TapWidget(game, (Widget)Field(editor, "openButton")); game.Frames(30);
		Console.WriteLine("current: " + game.Current?.TypeName);
		game.Type("my map"); game.Frames(2);
		TapChild(game, (WidgetContainer)game.Current, "okButton"); game.Frames(30);
		doc = (DocumentHost)Field(editor, "document");
		Console.WriteLine("current: " + game.Current?.TypeName + " file " + Field(editor, "fileName") + " mod " + doc.IsModified + " " + Dump(game, doc));
	}
}
}
