using System;
using System.IO;
using System.Reflection;
using Android.Views;
using RetroRatRace.GameWorld.Entities.PreResultsReward;
using Xunit;

namespace RetroRatRace.Tests
{
// The map editor (issue 13). ResultsScreen.TryAdvance() keeps it closed in this build, so each test opens it the way
// OnPlayPressed would (ComponentHub.LeftIndicator, fading in over the main menu) and then drives it with touches and keys.
public class EditorTests
{
	static object Field(object o, string name)
	{
		for (Type t = o.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
			if (f != null)
				return f.GetValue(o);
		}
		throw new ArgumentException(name);
	}

	static float Px(float x) { IBounds b = GameEngine.Instance.Game.Bounds; return (x - b.Left) * 720 / b.Height; }

	static float Py(float y) { IBounds b = GameEngine.Instance.Game.Bounds; return (y - b.Top) * 720 / b.Height; }

	static void Settle(GameHarness game)
	{
		game.RunUntil(() => !GameEngine.Instance.ScreenManager.IsCharging);
		game.Frames(20);
	}

	static GameHarness OpenEditor(out MapEditor editor)
	{
		GameHarness game = GameHarness.Start();
		Settle(game);
		editor = ComponentHub.Instance.LeftIndicator;
		GameEngine.Instance.ScreenManager.SwitchTo(editor, ComponentHub.Instance.BrakeControl.DefaultFadeSpeed, 0f, false);
		Settle(game);
		return game;
	}

	// A toolbar button or inspector field of the editor (by field name or widget).
	static void Tap(GameHarness game, MapEditor editor, string field) { Tap(game, (Widget)Field(editor, field)); }

	static void Tap(GameHarness game, Widget w)
	{
		game.Tap(Px(w.ScreenX + w.Width / 2), Py(w.ScreenY + w.Height / 2));
		game.Frames(2);
	}

	// A widget of the dialog in front.
	static void TapChild(GameHarness game, string field)
	{
		WidgetContainer screen = (WidgetContainer)game.Current;
		ChildWidget c = (ChildWidget)Field(screen, field);
		game.Tap(Px(screen.ResolvedX + c.OffsetX + c.Width / 2), Py(screen.ResolvedY + c.OffsetY + c.Height / 2));
		game.Frames(20);
	}

	static void Drag(GameHarness game, float x0, float y0, float x1, float y1)
	{
		game.TouchDown(x0, y0);
		game.Frames(2);
		game.TouchMove((x0 + x1) / 2, (y0 + y1) / 2);
		game.Frames(2);
		game.TouchMove(x1, y1);
		game.Frames(2);
		game.TouchUp(x1, y1);
		game.Frames(2);
	}

	static DocumentHost Document(MapEditor editor) { return (DocumentHost)Field(editor, "document"); }

	static Widget Inspector(MapEditor editor, uint item) { return ((StatusBarPanel)Field(editor, "statusPanel")).GetItem(item); }

	static string Message(GameHarness game)
	{
		Binding dialog = (Binding)Field(game.Current, "dialog");
		return dialog == null ? "" : Field(dialog, "text").ToString();
	}

	// Answers the open message once it has opened: Enter = its first button.
	static void Answer(GameHarness game, int keycode)
	{
		game.Frames(20);
		game.Key(keycode);
	}

	// Taps button i of the open message, as a finger does.
	static void TapMessageButton(GameHarness game, int i)
	{
		Binding dialog = (Binding)Field(game.Current, "dialog");
		Func<string, float> get = name => (float)typeof(Binding).GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
		game.Frames(20);
		game.Tap(Px(get("ContentLeft") + get("ButtonWidth") * (i + 0.5f)), Py(get("ButtonTop") + get("ButtonHeight") / 2));
	}

	static string Label(uint id) { return GameEngine.Instance.TouchInput.BuildLabel(id).ToString(); }

	static string MapFile(GameHarness game, string name) { return File.ReadAllText(Path.Combine(game.FilesPath, "maps", "First", name + ".xml")); }

	[Fact]
	public void PlaceEditUndoRedoSaveAndLoadBack()
	{
		MapEditor editor;
		GameHarness game = OpenEditor(out editor);
		Assert.Same(editor, game.Current);

		// The wall tool is chosen at the start: one drag places one wall, selected, and the inspector shows it.
		Drag(game, 700, 200, 800, 230);
		Assert.Equal(1u, Document(editor).ReadoutValue);
		Assert.IsType<Segment>(Document(editor).Stats);
		// The pad (pressure plate) is the second tool of the fourth group.
		Tap(game, editor, "fourthCategory");
		Tap(game, editor, "converterTool");
		Drag(game, 850, 400, 950, 500);
		RepeatingSwitch pad = Assert.IsType<RepeatingSwitch>(Document(editor).Stats);
		Assert.Equal(1u, Document(editor).ReadoutValue);

		// Inspector: 0 title, then label + editor per [Editor] property: switch state (enum), repeatable (enum), reset delay.
		Tap(game, Inspector(editor, 2));
		Assert.Equal(GameEntity.SwitchStates.On, pad.SwitchState);
		Tap(game, Inspector(editor, 6));
		game.Key(67); game.Key(67); game.Key(67);
		Assert.False(((StatusBarPanel)Field(editor, "statusPanel")).AllValid);
		game.Type("2.5");
		Assert.True(((StatusBarPanel)Field(editor, "statusPanel")).AllValid);
		Assert.Equal(2.5f, ((RepeatingSwitch)Document(editor).Stats).ResetDelaySeconds);

		Tap(game, editor, "undoButton");
		Assert.Equal(2f, ((RepeatingSwitch)Document(editor).Stats).ResetDelaySeconds);
		Tap(game, editor, "redoButton");
		pad = (RepeatingSwitch)Document(editor).Stats;
		Assert.Equal(2.5f, pad.ResetDelaySeconds);
		// A tap on the map clears the selection; what is typed then no longer goes to the pad's field.
		Tap(game, Inspector(editor, 6));
		game.Tap(1000, 150);
		game.Type("9");
		Assert.Equal(2.5f, pad.ResetDelaySeconds);

		// Save (untitled: asks for a name), then a new map, then open the saved one.
		Tap(game, editor, "saveButton");
		Settle(game);
		Assert.IsType<SaveMapDialog>(game.Current);
		game.Type("my map");
		TapChild(game, "okButton");
		Settle(game);
		Assert.Same(editor, game.Current);
		Assert.False(Document(editor).IsModified);
		string saved = MapFile(game, "my map");
		Assert.Contains("<Segment ", saved);
		Assert.Contains("switchstatesent=\"On\" isrepeatable=\"Yes\" resetdelayseconds=\"2.5\"", saved);
		uint keys = Document(editor).Checksum;

		Tap(game, editor, "newButton");
		Assert.Equal(0u, Document(editor).Checksum);
		Tap(game, editor, "openButton");
		Settle(game);
		Assert.IsType<LoadMapDialog>(game.Current);
		game.Type("my map");
		TapChild(game, "okButton");
		Settle(game);
		Assert.Same(editor, game.Current);
		Assert.Equal(keys, Document(editor).Checksum);

		// Saved again unchanged, the file is the same: same entities, keys and properties. The game's own level reads it too.
		File.Delete(Path.Combine(game.FilesPath, "maps", "First", "my map.xml"));
		Tap(game, editor, "saveButton");
		Assert.Equal(saved, MapFile(game, "my map"));
		Assert.Equal(keys, new Level2(Level.LevelId.First, "my map", true).Checksum);
		Assert.Contains("my map", Level.ListMaps(Level.LevelId.First));
	}

	[Fact]
	public void SaveDialogEmptyNameAndOverwrite()
	{
		MapEditor editor;
		GameHarness game = OpenEditor(out editor);
		Drag(game, 700, 200, 800, 200);
		Tap(game, editor, "saveAsButton");
		Settle(game);
		TapChild(game, "okButton");
		Assert.Equal(Label(101), Message(game));
		Answer(game, 66);
		game.Type("one");
		TapChild(game, "okButton");
		Settle(game);
		Assert.Same(editor, game.Current);
		string first = MapFile(game, "one");

		// Save as the same name: asks first; "no" keeps the file, "yes" overwrites it.
		Drag(game, 700, 300, 800, 300);
		Tap(game, editor, "saveAsButton");
		Settle(game);
		game.Type("one");
		TapChild(game, "okButton");
		Assert.Equal(Label(103), Message(game));
		game.Frames(20);
		game.Key(22);
		game.Key(66);
		Assert.IsType<SaveMapDialog>(game.Current);
		Assert.Equal(first, MapFile(game, "one"));
		TapChild(game, "okButton");
		Assert.Equal(Label(103), Message(game));
		Answer(game, 66);
		Settle(game);
		Assert.Same(editor, game.Current);
		Assert.False(Document(editor).IsModified);
		Assert.Equal(2, MapFile(game, "one").Split("<Segment ").Length - 1);
	}

	[Fact]
	public void GuardsLimitsAndMessages()
	{
		MapEditor editor;
		GameHarness game = OpenEditor(out editor);
		Drag(game, 700, 200, 800, 200);
		Tap(game, editor, "playButton");
		Assert.Equal(Label(104), Message(game));
		// The finger that closes a message doesn't reach the map (it would clear the selection).
		TapMessageButton(game, 0);
		Assert.Equal("", Message(game));
		Assert.Equal(1u, Document(editor).ReadoutValue);
		Tap(game, editor, "exitButton");
		Assert.Equal(Label(97), Message(game));
		game.Frames(20);
		game.Key(22);
		game.Key(66);
		Assert.Same(editor, game.Current);
		Tap(game, editor, "newButton");
		Assert.Equal(Label(98), Message(game));
		Answer(game, 66);
		Assert.Equal(0u, Document(editor).Checksum);

		// A value the entity refuses (EntityDefinitionException) leaves the field invalid: no saving, no placing until mended.
		Tap(game, editor, "fourthCategory");
		Tap(game, editor, "converterTool");
		Drag(game, 850, 400, 950, 500);
		Tap(game, Inspector(editor, 8));
		game.Key(67); game.Key(67);
		game.Type("0");
		Assert.False(((StatusBarPanel)Field(editor, "statusPanel")).AllValid);
		Tap(game, editor, "saveButton");
		Assert.Equal(Label(105), Message(game));
		Answer(game, 66);
		uint keys = Document(editor).Checksum;
		Drag(game, 700, 200, 800, 300);
		Assert.Equal(Label(106), Message(game));
		Answer(game, 66);
		Assert.Equal(keys, Document(editor).Checksum);
		game.Key(67);
		game.Type("5");
		Assert.Equal(5f, ((RepeatingSwitch)Document(editor).Stats).Width);

		// A tap places nothing and clears the selection: the inspector shows the map; its title takes at most 30 characters.
		game.Tap(1000, 150);
		game.Frames(2);
		Assert.Same(Document(editor), Document(editor).Stats);
		Assert.Equal(keys, Document(editor).Checksum);
		Tap(game, Inspector(editor, 2));
		game.Type("A very long title for a small custom map");
		Assert.Equal("A very long title for a small ", Document(editor).Title);
		// A portal's map name takes only letters, digits, spaces and <>.
		Tap(game, editor, "thirdCategory");
		Drag(game, 700, 200, 800, 300);
		Tap(game, Inspector(editor, 2));
		game.Type("a/b.c");
		Assert.Equal("abc", ((LevelNode)Document(editor).Stats).DestinationMapName);
		// Its reward effect (an enum: a tap cycles it) survives undoing a later change.
		Tap(game, Inspector(editor, 8));
		game.Type("d");
		Tap(game, editor, "undoButton");
		Assert.Equal("abc", ((LevelNode)Document(editor).Stats).DestinationMapName);
		Assert.Equal(PreResultsEffects.BronzeFlyover, ((LevelNode)Document(editor).Stats).PreResultsEffect);

		// Open: a name that isn't there, and a map the game can't read.
		Tap(game, editor, "openButton");
		Assert.Equal(Label(98), Message(game));
		Answer(game, 66);
		Settle(game);
		game.Type("nothing");
		TapChild(game, "okButton");
		Assert.Equal(Label(102), Message(game));
		Answer(game, 66);
		Directory.CreateDirectory(Path.Combine(game.FilesPath, "maps", "First"));
		File.WriteAllText(Path.Combine(game.FilesPath, "maps", "First", "bad.xml"), "<map><Segment x1=\"1\" y1=\"1\" x2=\"1\" y2=\"1\">k</Segment></map>");
		for (int i = 0; i < 7; i++)
			game.Key(67);
		game.Type("bad");
		TapChild(game, "okButton");
		Assert.StartsWith(Label(100) + "\n" + "Map 'bad', Segment 'k': ", Message(game));
		Answer(game, 66);
		TapChild(game, "cancelButton");
		Settle(game);
		Assert.Same(editor, game.Current);
		Tap(game, editor, "exitButton");
		Assert.Equal(Label(97), Message(game));
		Answer(game, 66);
		Settle(game);
		Assert.IsType<ResultsScreen>(game.Current);
	}

	static void Fingers(GameHarness game, MotionEventActions action, int index, params float[] xy)
	{
		int n = xy.Length / 2;
		int[] ids = new int[n];
		float[] xs = new float[n], ys = new float[n];
		for (int k = 0; k < n; k++)
		{
			ids[k] = k;
			xs[k] = xy[2 * k];
			ys[k] = xy[2 * k + 1];
		}
		game.Activity.Window.DecorView.DispatchTouchEvent(MotionEvent.Obtain(0, 0, (MotionEventActions)((int)action | (index << 8)), ids, xs, ys));
		game.Frames(2);
	}

	[Fact]
	public void ToolsSelectionAndView()
	{
		MapEditor editor;
		GameHarness game = OpenEditor(out editor);
		DocumentHost map = Document(editor);
		string[][] groups = {
			new[] { "secondCategory", "switchTool", "Segment", "counterTool", "VelocityLossSwitch", "timerTool", "Switch", "lightTool", "ColorZone" },
			new[] { "thirdCategory", "zigzagTool", "LevelNode", "medalTool", "MedalMapLabel", "textLabelTool", "TextLabel", "pulseTool", "ColorBand" },
			new[] { "fourthCategory", "amplifierTool", "Lamp", "converterTool", "RepeatingSwitch", "signalConverterTool", "SignalConverter", "switchOutputTool", "DelayedSignalSwitch", "delayTool", "SignalCounter" } };
		float y = 160;
		uint keys = 0;
		foreach (string[] tools in groups)
		{
			Tap(game, editor, tools[0]);
			for (int t = 1; t < tools.Length; t += 2, y += 25)
			{
				Tap(game, editor, tools[t]);
				game.Tap(1000, y);
				game.Frames(2);
				Assert.Equal(keys, map.Checksum);
				Drag(game, 700, y, 780, y + 30);
				Assert.Equal(tools[t + 1], map.Stats.GetType().Name);
				Assert.Equal(1u, map.ReadoutValue);
				Assert.NotEqual(keys, map.Checksum);
				keys = map.Checksum;
			}
		}

		// Selection: a dragged line selects what it crosses; keys 1/2/3 held make a tap toggle / add / remove.
		Tap(game, editor, "firstCategory");
		Drag(game, 760, 150, 760, 260);
		Assert.Equal(5u, map.ReadoutValue);
		game.KeyDown(10); game.Tap(760, 188); game.KeyUp(10); game.Frames(2);
		Assert.Equal(4u, map.ReadoutValue);
		game.KeyDown(9); game.Tap(760, 188); game.KeyUp(9); game.Frames(2);
		Assert.Equal(5u, map.ReadoutValue);
		game.KeyDown(8); game.Tap(760, 188); game.KeyUp(8); game.Frames(2);
		Assert.Equal(4u, map.ReadoutValue);
		game.Tap(760, 188);
		game.Frames(2);
		Assert.Equal(1u, map.ReadoutValue);
		Assert.IsType<Segment>(map.Stats);
		Tap(game, editor, "badgeTool");
		Assert.Equal(13u, map.ReadoutValue);
		// The readout deletes the selection; undo puts it back.
		Tap(game, editor, "readoutButton");
		Assert.Equal(0u, map.Checksum);
		Tap(game, editor, "undoButton");
		Assert.Equal(keys, map.Checksum);
		Assert.Equal(13u, map.ReadoutValue);

		// A drag that starts on the selection moves it by the snapped distance; undo moves it back.
		Segment wall = (Segment)map.Stats;
		float x = wall.Start.X;
		Drag(game, Px(wall.Start.X + 10), Py(wall.Start.Y), Px(wall.Start.X + 10) + 36, Py(wall.Start.Y));
		Assert.Equal(x + 10, ((Segment)map.Stats).Start.X);
		Tap(game, editor, "undoButton");
		Assert.Equal(x, ((Segment)map.Stats).Start.X);

		// Panning: arrow keys, and two fingers (which place nothing); help overlay on and off.
		ResultsOverlay view = (ResultsOverlay)Field(editor, "overlay");
		game.KeyDown(22); game.Frames(10); game.KeyUp(22); game.Frames(1);
		Assert.Equal(50f, view.OriginX);
		Fingers(game, MotionEventActions.Down, 0, 700, 300);
		Fingers(game, MotionEventActions.PointerDown, 1, 700, 300, 800, 300);
		Fingers(game, MotionEventActions.Move, 0, 736, 336, 836, 336);
		Fingers(game, MotionEventActions.PointerUp, 1, 736, 336, 836, 336);
		Fingers(game, MotionEventActions.Up, 0, 736, 336);
		Assert.Equal(40f, view.OriginX, 3);
		Assert.Equal(-10f, view.OriginY, 3);
		Assert.Equal(keys, map.Checksum);
		Tap(game, editor, "helpButton");
		Assert.True((bool)Field(editor, "showHelp"));
		Tap(game, editor, "helpButton");
		Assert.False((bool)Field(editor, "showHelp"));
	}

	[Fact]
	public void MapSlotDialogListsAndPlaysCustomMaps()
	{
		GameHarness game = GameHarness.Start();
		Settle(game);
		string custom = Path.Combine(game.FilesPath, "maps", "Custom");
		Directory.CreateDirectory(custom);
		File.WriteAllText(Path.Combine(custom, "mine.xml"), "<map title=\"MINE\"><Segment x1=\"0\" y1=\"20\" x2=\"10\" y2=\"20\">k</Segment></map>");
		File.WriteAllText(Path.Combine(custom, "notes.txt"), "");
		GameEngine.Instance.ScreenManager.SwitchTo(ComponentHub.Instance.SoundBank, 0.25f, 0f, false);
		Settle(game);
		ListItem[] slots = (ListItem[])Field(game.Current, "slots");
		Assert.Equal("mine", slots[0].Text.ToString());
		Assert.False(slots[1].IsVisible);
		WidgetContainer dialog = (WidgetContainer)game.Current;
		game.Tap(Px(dialog.ResolvedX + slots[0].OffsetX + slots[0].Width / 2), Py(dialog.ResolvedY + slots[0].OffsetY + slots[0].Height / 2));
		TapChild(game, "playButton");
		Settle(game);
		Assert.IsType<StartStopScreen>(game.Current);
		Assert.Equal(Level.LevelId.Custom, Field(GameSession.Instance, "levelId"));
	}
}
}
