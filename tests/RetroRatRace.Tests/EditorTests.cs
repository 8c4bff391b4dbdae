using System;
using System.IO;
using System.Reflection;
using Android.Views;
using RetroRatRace.GameWorld.Entities.PreResultsReward;
using Xunit;
using static RetroRatRace.Tests.GameHarness;

namespace RetroRatRace.Tests
{
// The map editor (issue 13). ResultsScreen.TryAdvance() keeps it closed in this build, so each test opens it the way
// OnPlayPressed would (ComponentHub.FirstMapEditor, fading in over the main menu) and then drives it with touches and keys.
public class EditorTests
{
	/// <summary>
	/// Opens the map editor over the main menu and waits out the fade, because the screen queue
	/// takes no input while a fade runs.
	/// </summary>
	static GameHarness OpenEditor(out MapEditor editor)
	{
		GameHarness game = GameHarness.Start();
		game.Settle(framesAfter: 20);
		editor = ComponentHub.Instance.FirstMapEditor;
		GameEngine.Instance.ScreenManager.SwitchTo(editor, ComponentHub.Instance.ResultsScreen.DefaultFadeSpeed, 0f, false);
		game.Settle(framesAfter: 20);
		return game;
	}

	// A toolbar button of the editor (by field name).
	static void TapEditorButton(GameHarness game, MapEditor editor, string field) { game.TapWidget((Widget)Field(editor, field), framesAfter: 2); }

	/// <summary>
	/// A drag in three steps: down, halfway, end, up, with two frames after each. The editor sees a
	/// real move before the finger lifts, so it is not read as a tap.
	/// </summary>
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

	// Taps button i of the open message, as a finger does.
	static void TapMessageButton(GameHarness game, int i)
	{
		// The message's button layout is non-public, so it is read through reflection. Button i's
		// centre is ContentLeft + ButtonWidth * (i + 0.5); for i = 0 that is half a button width
		// in.
		Binding dialog = (Binding)Field(game.Current, "dialog");
		Func<string, float> get = name => (float)typeof(Binding).GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
		// The wait lets the message open before the tap, as AnswerMessage does.
		game.Frames(20);
		game.Tap(ScreenX(get("ContentLeft") + get("ButtonWidth") * (i + 0.5f)), ScreenY(get("ButtonTop") + get("ButtonHeight") / 2));
	}

	/// <summary>
	/// Saved maps of the First level live under the files folder at maps/First/&lt;name&gt;.xml.
	/// </summary>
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
		TapEditorButton(game, editor, "fourthCategory");
		TapEditorButton(game, editor, "converterTool");
		Drag(game, 850, 400, 950, 500);
		RepeatingSwitch pad = Assert.IsType<RepeatingSwitch>(Document(editor).Stats);
		Assert.Equal(1u, Document(editor).ReadoutValue);

		// Inspector: 0 title, then label + editor per [Editor] property: switch state (enum), repeatable (enum), reset delay.
		game.TapWidget(Inspector(editor, 2), framesAfter: 2);
		Assert.Equal(GameEntity.SwitchStates.On, pad.SwitchState);
		game.TapWidget(Inspector(editor, 6), framesAfter: 2);
		// Three Delete presses empty the reset-delay field, which leaves it invalid until "2.5" is
		// typed.
		game.Key(67); game.Key(67); game.Key(67);
		Assert.False(((StatusBarPanel)Field(editor, "statusPanel")).AllValid);
		game.Type("2.5");
		Assert.True(((StatusBarPanel)Field(editor, "statusPanel")).AllValid);
		Assert.Equal(2.5f, ((RepeatingSwitch)Document(editor).Stats).ResetDelaySeconds);

		TapEditorButton(game, editor, "undoButton");
		Assert.Equal(2f, ((RepeatingSwitch)Document(editor).Stats).ResetDelaySeconds);
		TapEditorButton(game, editor, "redoButton");
		// The pad is fetched again after redo, so the check after typing "9" looks at the entity
		// the document holds now.
		pad = (RepeatingSwitch)Document(editor).Stats;
		Assert.Equal(2.5f, pad.ResetDelaySeconds);
		// A tap on the map clears the selection; what is typed then no longer goes to the pad's field.
		game.TapWidget(Inspector(editor, 6), framesAfter: 2);
		game.Tap(1000, 150);
		game.Type("9");
		Assert.Equal(2.5f, pad.ResetDelaySeconds);

		// Save (untitled: asks for a name), then a new map, then open the saved one.
		TapEditorButton(game, editor, "saveButton");
		game.Settle(framesAfter: 20);
		Assert.IsType<SaveMapDialog>(game.Current);
		game.Type("my map");
		game.TapChild("okButton");
		game.Settle(framesAfter: 20);
		Assert.Same(editor, game.Current);
		Assert.False(Document(editor).IsModified);
		string saved = MapFile(game, "my map");
		Assert.Contains("<Segment ", saved);
		Assert.Contains("switchstatesent=\"On\" isrepeatable=\"Yes\" resetdelayseconds=\"2.5\"", saved);
		uint keys = Document(editor).Checksum;

		TapEditorButton(game, editor, "newButton");
		// A new map holds nothing, so its checksum is 0.
		Assert.Equal(0u, Document(editor).Checksum);
		TapEditorButton(game, editor, "openButton");
		game.Settle(framesAfter: 20);
		Assert.IsType<LoadMapDialog>(game.Current);
		game.Type("my map");
		game.TapChild("okButton");
		game.Settle(framesAfter: 20);
		Assert.Same(editor, game.Current);
		Assert.Equal(keys, Document(editor).Checksum);

		// Saved again unchanged, the file is the same: same entities, keys and properties. The game's own level reads it too.
		File.Delete(Path.Combine(game.FilesPath, "maps", "First", "my map.xml"));
		TapEditorButton(game, editor, "saveButton");
		Assert.Equal(saved, MapFile(game, "my map"));
		// The checksum is over the entity keys, so the level loaded by the game must match the
		// editor's.
		Assert.Equal(keys, new PlayableLevel(Level.LevelId.First, "my map", true).Checksum);
		Assert.Contains("my map", Level.ListMaps(Level.LevelId.First));
	}

	[Fact]
	public void SaveDialogEmptyNameAndOverwrite()
	{
		MapEditor editor;
		GameHarness game = OpenEditor(out editor);
		Drag(game, 700, 200, 800, 200);
		TapEditorButton(game, editor, "saveAsButton");
		game.Settle(framesAfter: 20);
		// OK with an empty name is refused with label 101, and the dialog stays open for the name.
		game.TapChild("okButton");
		Assert.Equal(Label(101), game.Message());
		game.AnswerMessage();
		game.Type("one");
		game.TapChild("okButton");
		game.Settle(framesAfter: 20);
		Assert.Same(editor, game.Current);
		string first = MapFile(game, "one");

		// Save as the same name: asks first; "no" keeps the file, "yes" overwrites it.
		Drag(game, 700, 300, 800, 300);
		TapEditorButton(game, editor, "saveAsButton");
		game.Settle(framesAfter: 20);
		game.Type("one");
		game.TapChild("okButton");
		Assert.Equal(Label(103), game.Message());
		game.Frames(20);
		// Right arrow moves to the message's second button ("no") and Enter presses it. The dialog
		// stays and the file is untouched.
		game.Key(22);
		game.Key(66);
		Assert.IsType<SaveMapDialog>(game.Current);
		Assert.Equal(first, MapFile(game, "one"));
		game.TapChild("okButton");
		Assert.Equal(Label(103), game.Message());
		game.AnswerMessage();
		game.Settle(framesAfter: 20);
		Assert.Same(editor, game.Current);
		Assert.False(Document(editor).IsModified);
		// Splitting on the tag gives one more piece than there are walls, so this counts 2 walls
		// after the overwrite.
		Assert.Equal(2, MapFile(game, "one").Split("<Segment ").Length - 1);
	}

	[Fact]
	public void GuardsLimitsAndMessages()
	{
		MapEditor editor;
		GameHarness game = OpenEditor(out editor);
		Drag(game, 700, 200, 800, 200);
		TapEditorButton(game, editor, "playButton");
		Assert.Equal(Label(104), game.Message());
		// The finger that closes a message doesn't reach the map (it would clear the selection).
		TapMessageButton(game, 0);
		Assert.Equal("", game.Message());
		Assert.Equal(1u, Document(editor).ReadoutValue);
		TapEditorButton(game, editor, "exitButton");
		Assert.Equal(Label(97), game.Message());
		game.Frames(20);
		// Right arrow and Enter answer the second button, so the editor stays.
		game.Key(22);
		game.Key(66);
		Assert.Same(editor, game.Current);
		TapEditorButton(game, editor, "newButton");
		Assert.Equal(Label(98), game.Message());
		// The first button discards the unsaved wall and the map is cleared.
		game.AnswerMessage();
		Assert.Equal(0u, Document(editor).Checksum);

		// A value the entity refuses (EntityDefinitionException) leaves the field invalid: no saving, no placing until mended.
		TapEditorButton(game, editor, "fourthCategory");
		TapEditorButton(game, editor, "converterTool");
		Drag(game, 850, 400, 950, 500);
		// Item 8 is the field typed into below; after "0" is typed, 5 is accepted there as Width.
		game.TapWidget(Inspector(editor, 8), framesAfter: 2);
		game.Key(67); game.Key(67);
		game.Type("0");
		Assert.False(((StatusBarPanel)Field(editor, "statusPanel")).AllValid);
		TapEditorButton(game, editor, "saveButton");
		Assert.Equal(Label(105), game.Message());
		game.AnswerMessage();
		uint keys = Document(editor).Checksum;
		// While a field is invalid a drag is refused with label 106 and places nothing, as the
		// unchanged checksum shows.
		Drag(game, 700, 200, 800, 300);
		Assert.Equal(Label(106), game.Message());
		game.AnswerMessage();
		Assert.Equal(keys, Document(editor).Checksum);
		// One Delete removes the "0" typed above.
		game.Key(67);
		game.Type("5");
		Assert.Equal(5f, ((RepeatingSwitch)Document(editor).Stats).Width);

		// A tap places nothing and clears the selection: the inspector shows the map; its title takes at most 30 characters.
		game.Tap(1000, 150);
		game.Frames(2);
		Assert.Same(Document(editor), Document(editor).Stats);
		Assert.Equal(keys, Document(editor).Checksum);
		game.TapWidget(Inspector(editor, 2), framesAfter: 2);
		game.Type("A very long title for a small custom map");
		// 30 characters kept: the title stops after "small ".
		Assert.Equal("A very long title for a small ", Document(editor).Title);
		// A portal's map name takes only letters, digits, spaces and <>.
		TapEditorButton(game, editor, "thirdCategory");
		Drag(game, 700, 200, 800, 300);
		game.TapWidget(Inspector(editor, 2), framesAfter: 2);
		game.Type("a/b.c");
		// '/' and '.' are dropped: "a/b.c" becomes "abc".
		Assert.Equal("abc", ((LevelNode)Document(editor).Stats).DestinationMapName);
		// Its reward effect (an enum: a tap cycles it) survives undoing a later change.
		game.TapWidget(Inspector(editor, 8), framesAfter: 2);
		game.Type("d");
		TapEditorButton(game, editor, "undoButton");
		Assert.Equal("abc", ((LevelNode)Document(editor).Stats).DestinationMapName);
		Assert.Equal(PreResultsEffects.BronzeFlyover, ((LevelNode)Document(editor).Stats).PreResultsEffect);

		// Open: a name that isn't there, and a map the game can't read.
		TapEditorButton(game, editor, "openButton");
		// Label 98 appears here as well, since the map has unsaved changes. Answering it goes on
		// to the open dialog.
		Assert.Equal(Label(98), game.Message());
		game.AnswerMessage();
		game.Settle(framesAfter: 20);
		game.Type("nothing");
		game.TapChild("okButton");
		Assert.Equal(Label(102), game.Message());
		game.AnswerMessage();
		Directory.CreateDirectory(Path.Combine(game.FilesPath, "maps", "First"));
		File.WriteAllText(Path.Combine(game.FilesPath, "maps", "First", "bad.xml"), "<map><Segment x1=\"1\" y1=\"1\" x2=\"1\" y2=\"1\">k</Segment></map>");
		// Seven Delete presses clear "nothing", the name typed before.
		for (int i = 0; i < 7; i++)
			game.Key(67);
		game.Type("bad");
		game.TapChild("okButton");
		// The message starts with label 100, then a line naming the map and the entity key that
		// failed.
		Assert.StartsWith(Label(100) + "\n" + "Map 'bad', Segment 'k': ", game.Message());
		game.AnswerMessage();
		game.TapChild("cancelButton");
		game.Settle(framesAfter: 20);
		Assert.Same(editor, game.Current);
		TapEditorButton(game, editor, "exitButton");
		Assert.Equal(Label(97), game.Message());
		game.AnswerMessage();
		game.Settle(framesAfter: 20);
		Assert.IsType<ResultsScreen>(game.Current);
	}

	// A value a wall or light line refuses (as the inspector sets it) leaves it as it was.
	[Fact]
	public void RefusedValueLeavesTheLineAsItWas()
	{
		MapEditor editor;
		GameHarness game = OpenEditor(out editor);
		TapEditorButton(game, editor, "secondCategory");
		TapEditorButton(game, editor, "lightTool");
		Drag(game, 700, 200, 800, 200);
		ColorZone zone = (ColorZone)Document(editor).Stats;
		float alpha = zone.AlphaPercentage, span = zone.SpanX;
		// Each refused setter throws; the checks after it show the old values were kept.
		Assert.Throws<EntityDefinitionException>(() => zone.AlphaPercentage = 0f);
		Assert.Throws<EntityDefinitionException>(() => zone.SpanX = 0f);
		Assert.Equal(alpha, zone.AlphaPercentage);
		Assert.Equal(span, zone.SpanX);
	}

	/// <summary>
	/// Sends one multi-touch event. xy holds x,y pairs, and pointer ids are 0..n-1 in pair order.
	/// The pointer index goes in bits 8 and up of the action, as Android encodes it: PointerDown
	/// with index 1 is PointerDown | 256.
	/// </summary>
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
		// Each tool gets its own row, 25 view units lower than the last, so no new line lands on
		// an earlier one.
		float y = 160;
		uint keys = 0;
		foreach (string[] tools in groups)
		{
			TapEditorButton(game, editor, tools[0]);
			for (int t = 1; t < tools.Length; t += 2, y += 25)
			{
				TapEditorButton(game, editor, tools[t]);
				// A tap with a placing tool must not place anything, so the checksum is unchanged.
				game.Tap(1000, y);
				game.Frames(2);
				Assert.Equal(keys, map.Checksum);
				Drag(game, 700, y, 780, y + 30);
				Assert.Equal(tools[t + 1], map.Stats.GetType().Name);
				Assert.Equal(1u, map.ReadoutValue);
				// Each new line changes the checksum; keys carries it to the next round.
				Assert.NotEqual(keys, map.Checksum);
				keys = map.Checksum;
			}
		}

		// Selection: a dragged line selects what it crosses; keys 1/2/3 held make a tap toggle / add / remove.
		TapEditorButton(game, editor, "firstCategory");
		Drag(game, 760, 150, 760, 265);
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
		TapEditorButton(game, editor, "badgeTool");
		// 13 is the number of lines the loop placed (4 + 4 + 5 tools).
		Assert.Equal(13u, map.ReadoutValue);
		// The readout deletes the selection; undo puts it back.
		TapEditorButton(game, editor, "readoutButton");
		Assert.Equal(0u, map.Checksum);
		TapEditorButton(game, editor, "undoButton");
		Assert.Equal(keys, map.Checksum);
		Assert.Equal(13u, map.ReadoutValue);

		// A drag that starts on the selection moves it by the snapped distance; undo moves it back.
		Segment wall = (Segment)map.Stats;
		float x = wall.Start.X;
		// At 3.6 pixels per view unit (see the pan below), 36 pixels is 10 units, so the wall
		// moves exactly 10 along X.
		Drag(game, ScreenX(wall.Start.X + 10), ScreenY(wall.Start.Y), ScreenX(wall.Start.X + 10) + 36, ScreenY(wall.Start.Y));
		Assert.Equal(x + 10, ((Segment)map.Stats).Start.X);
		TapEditorButton(game, editor, "undoButton");
		Assert.Equal(x, ((Segment)map.Stats).Start.X);

		// Panning: arrow keys, and two fingers (which place nothing); help overlay on and off.
		ResultsOverlay view = (ResultsOverlay)Field(editor, "overlay");
		// Holding the right arrow for ten frames pans the view to OriginX 50.
		game.KeyDown(22); game.Frames(10); game.KeyUp(22); game.Frames(1);
		Assert.Equal(50f, view.OriginX);
		Fingers(game, MotionEventActions.Down, 0, 700, 300);
		Fingers(game, MotionEventActions.PointerDown, 1, 700, 300, 800, 300);
		// Both fingers move 36 pixels right and down. The origin goes from 50 to 40 in X and by 10
		// in Y, against the fingers.
		Fingers(game, MotionEventActions.Move, 0, 736, 336, 836, 336);
		Fingers(game, MotionEventActions.PointerUp, 1, 736, 336, 836, 336);
		Fingers(game, MotionEventActions.Up, 0, 736, 336);
		Assert.Equal(40f, view.OriginX, 3);
		Assert.Equal(-10f, view.OriginY, 3);
		Assert.Equal(keys, map.Checksum);
		TapEditorButton(game, editor, "helpButton");
		Assert.True((bool)Field(editor, "showHelp"));
		TapEditorButton(game, editor, "helpButton");
		Assert.False((bool)Field(editor, "showHelp"));
	}

	[Fact]
	public void MapSlotDialogListsAndPlaysCustomMaps()
	{
		GameHarness game = GameHarness.Start();
		game.Settle(framesAfter: 20);
		string custom = Path.Combine(game.FilesPath, "maps", "Custom");
		Directory.CreateDirectory(custom);
		File.WriteAllText(Path.Combine(custom, "mine.xml"), "<map title=\"MINE\"><Segment x1=\"0\" y1=\"20\" x2=\"10\" y2=\"20\">k</Segment></map>");
		File.WriteAllText(Path.Combine(custom, "notes.txt"), "");
		GameEngine.Instance.ScreenManager.SwitchTo(ComponentHub.Instance.MapSlotDialog, 0.25f, 0f, false);
		game.Settle(framesAfter: 20);
		// Only .xml files are listed, shown by file name ("mine", not the title "MINE"). notes.txt
		// takes no slot, so the second slot is hidden.
		ListItem[] slots = (ListItem[])Field(game.Current, "slots");
		Assert.Equal("mine", slots[0].Text.ToString());
		Assert.False(slots[1].IsVisible);
		WidgetContainer dialog = (WidgetContainer)game.Current;
		game.TapChild(dialog, slots[0]);
		game.TapChild("playButton");
		game.Settle(framesAfter: 20);
		Assert.IsType<StartStopScreen>(game.Current);
		Assert.Equal(Level.LevelId.Custom, Field(GameSession.Instance, "levelId"));
	}
}
}
