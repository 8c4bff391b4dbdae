// Starts the game as the device stand-in does (MainActivity, OnCreate/OnResume, frames of the game view) and feeds it input.
using System;
using System.IO;
using System.Reflection;
using Android.Views;
using OpenTK.Platform.Android;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace RetroRatRace.Tests
{
    internal sealed class GameHarness
    {
        /// <summary>
        /// One step of a 60 Hz frame.
        /// </summary>
        public const double FrameSeconds = 1.0 / 60.0;

        /// <summary>
        /// Milliseconds on the touch events; each one is 16 later than the last.
        /// </summary>
        long eventTime;

        public string FilesPath { get; private set; }

        public MainActivity Activity { get; private set; }

        public AndroidGameView View
        {
            get { return GameEngine.Instance.GameView; }
        }

        public GameScreen Current
        {
            get { return GameEngine.Instance.ScreenManager.Current; }
        }

        // A fresh start of the app in a new process, as far as the game's statics go. filesPath: the app's files
        // folder (null: a new empty one; pass an earlier harness's FilesPath to see what that run saved).
        // toMainMenu: run frames until loading is done and the main menu (ResultsScreen) is current.
        public static GameHarness Start(string filesPath = null, bool toMainMenu = true)
        {
            ResetStatics();
            GameHarness harness = new GameHarness();
            // With no folder given, a unique temp folder is used, so runs never see each other's
            // saved maps.
            harness.FilesPath = filesPath ?? Path.Combine(Path.GetTempPath(), "rrr-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(harness.FilesPath);
            // Set before the activity is created, so the game's files go to this folder.
            Android.Content.Context.FilesPath = harness.FilesPath;
            harness.Activity = new MainActivity();
            harness.Activity.PerformCreate(null);
            harness.Activity.PerformResume();
            // The main menu counts as reached only when ResultsScreen is current and the Navigator
            // is no longer active.
            if (toMainMenu && !harness.RunUntil(() => harness.Current is ResultsScreen && !GameEngine.Instance.ScreenManager.IsActive(ComponentHub.Instance.Navigator)))
                throw new InvalidOperationException("main menu not reached; current: " + harness.Current);
            return harness;
        }

        // OnPause/OnDestroy, then a new start over the same files folder.
        public GameHarness Restart(bool toMainMenu = true)
        {
            Stop();
            return Start(FilesPath, toMainMenu);
        }

        public void Stop()
        {
            Activity.PerformPause();
            Activity.PerformDestroy();
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                View.RunFrame(FrameSeconds);
        }

        // Frames until done() holds (checked before each frame); false if it didn't within maxFrames.
        public bool RunUntil(Func<bool> done, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                // done() is checked before each frame and once more after the last one, so up to
                // maxFrames frames run.
                if (done())
                    return true;
                View.RunFrame(FrameSeconds);
            }
            return done();
        }

        // Touches in device pixels (the screen is DisplayMetrics' 1280x720).
        public void TouchDown(float x, float y) { Touch(MotionEventActions.Down, x, y); }

        public void TouchMove(float x, float y) { Touch(MotionEventActions.Move, x, y); }

        public void TouchUp(float x, float y) { Touch(MotionEventActions.Up, x, y); }

        public void Tap(float x, float y)
        {
            TouchDown(x, y);
            Frames(1);
            TouchUp(x, y);
            Frames(1);
        }

        void Touch(MotionEventActions action, float x, float y)
        {
            eventTime += 16;
            Activity.Window.DecorView.DispatchTouchEvent(MotionEvent.Obtain(0, eventTime, action, x, y, 0));
        }

        // Keys by Android keycode (ButtonCode values are the same numbers).
        public void KeyDown(int keycode)
        {
            Activity.Window.DecorView.DispatchKeyEvent(new KeyEvent(KeyEventActions.Down, (Keycode)keycode));
        }

        public void KeyUp(int keycode)
        {
            Activity.Window.DecorView.DispatchKeyEvent(new KeyEvent(KeyEventActions.Up, (Keycode)keycode));
        }

        public void Key(int keycode)
        {
            // Down and up go in together, then one frame, so the game sees the whole press in a
            // single frame.
            KeyDown(keycode);
            KeyUp(keycode);
            Frames(1);
        }

        // A gamepad's left stick at (x, y), -1..1 each, y down: a joystick motion event.
        public void Stick(float x, float y)
        {
            MotionEvent motion = MotionEvent.Obtain(0, eventTime, MotionEventActions.Move, x, y, 0);
            motion.Source = InputSourceType.Joystick;
            Activity.Window.DecorView.DispatchGenericMotionEvent(motion);
        }

        // Text as a soft keyboard sends it (one Multiple event carrying the characters).
        public void Type(string text)
        {
            // A Multiple key event with a string delivers all characters at once, as a soft
            // keyboard does.
            Activity.Window.DecorView.DispatchKeyEvent(new KeyEvent(eventTime, text, 0, 0));
            Frames(1);
        }

        // Until the screen fade is over (the screen queue takes no input while it runs), then framesAfter frames more.
        public void Settle(int framesAfter = 0)
        {
            if (!RunUntil(() => !GameEngine.Instance.ScreenManager.IsFading))
                throw new InvalidOperationException("the screens kept fading; current: " + Current);
            Frames(framesAfter);
        }

        // Holds a touch at (x, y) until done() holds, then lets go; false if it didn't within maxFrames.
        public bool Hold(float x, float y, Func<bool> done, int maxFrames = 900)
        {
            TouchDown(x, y);
            bool reached = RunUntil(done, maxFrames);
            TouchUp(x, y);
            Frames(1);
            return reached;
        }

        // The device pixel of a point in the game's view units (drawn centred, ScalePercent of the screen's height).
        public static float ScreenX(float x)
        {
            // Maps a view-unit point to device pixels around the screen centre. CenterX lands at
            // Width / 2, 640 on 1280.
            return GameEngine.Instance.GameView.Width / 2f + (x - GameEngine.Instance.Game.Bounds.CenterX) * PixelsPerUnit;
        }

        public static float ScreenY(float y)
        {
            return GameEngine.Instance.GameView.Height / 2f + (y - GameEngine.Instance.Game.Bounds.CenterY) * PixelsPerUnit;
        }

        static float PixelsPerUnit
        {
            // Pixels per unit is Height * ScalePercent / 100 / Bounds.Height. The editor tests
            // rely on 36 pixels being 10 units.
            get { return GameEngine.Instance.GameView.Height * GameEngine.Instance.Game.ScalePercent / 100f / GameEngine.Instance.Game.Bounds.Height; }
        }

        // Taps the middle of a widget, then runs framesAfter frames.
        public void TapWidget(Widget widget, int framesAfter = 0)
        {
            Tap(ScreenX(widget.ScreenX + widget.Width / 2f), ScreenY(widget.ScreenY + widget.Height / 2f));
            Frames(framesAfter);
        }

        // Taps the middle of a screen's child, then runs framesAfter frames.
        public void TapChild(WidgetContainer screen, ChildWidget child, int framesAfter = 0)
        {
            Tap(ScreenX(screen.ResolvedX + child.OffsetX + child.Width / 2f), ScreenY(screen.ResolvedY + child.OffsetY + child.Height / 2f));
            Frames(framesAfter);
        }

        // Taps a child of the screen in front (by its field, or its index), then lets what it opens fade in.
        public void TapChild(string childField)
        {
            WidgetContainer screen = (WidgetContainer)Current;
            TapChild(screen, (ChildWidget)Field(screen, childField));
            // The tap may open another screen, so the fade is waited out before the next input.
            Settle(20);
        }

        public void TapChild(uint index)
        {
            WidgetContainer screen = (WidgetContainer)Current;
            TapChild(screen, screen.GetChild(index));
            Settle(20);
        }

        // The text of the message the screen in front shows ("" if none).
        public string Message()
        {
            Binding dialog = (Binding)Field(Current, "dialog");
            // A screen with no open message has a null dialog and gives "".
            return dialog == null ? "" : Field(dialog, "text").ToString();
        }

        // Enter on the open message once it has opened: its first button.
        public void AnswerMessage()
        {
            Frames(20);
            Key(66);
        }

        // A new start, then the main menu's Start (the button in the screen middle) opens the hub; frames until the rat may move.
        public static GameHarness StartHub(string filesPath = null)
        {
            GameHarness harness = Start(filesPath);
            harness.Settle();
            // The screen middle of 1280x720, where Start sits.
            harness.Tap(640f, 360f);
            if (!harness.RunUntil(() => harness.Current is StartStopScreen && Rat.State is PlayState))
                throw new InvalidOperationException("the hub not reached; current: " + harness.Current);
            return harness;
        }

        // From the hub's start, the door straight up leads to city; frames until the rat may move.
        public void EnterCity()
        {
            // The rat is walked up until it enters ResultsState (the door), then frames run until
            // it may move again in city.
            if (!Hold(640f, 100f, () => Rat.State is ResultsState) || !RunUntil(() => Rat.State is PlayState))
                throw new InvalidOperationException("city not reached; level: " + LevelName);
        }

        public static GameHarness StartCity()
        {
            GameHarness harness = StartHub();
            harness.EnterCity();
            return harness;
        }

        public static RatController Rat
        {
            get { return GameSession.Instance.Rat; }
        }

        public static string LevelName
        {
            get { return (string)Field(GameSession.Instance, "levelName"); }
        }

        // A non-public instance field of owner, declared by its class or a base class.
        public static object Field(object owner, string name)
        {
            // The walk up BaseType is needed because GetField with NonPublic does not return
            // private fields of base classes.
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null)
                    return field.GetValue(owner);
            }
            throw new ArgumentException("no field " + name + " on " + owner.GetType().Name);
        }

        // The text of one of the game's labels.
        public static string Label(uint id)
        {
            return GameEngine.Instance.Texts.BuildLabel(id).ToString();
        }

        // What run printed to the console (the stand-ins print a line when a sound or a track starts or stops).
        public static string Printed(Action run)
        {
            TextWriter old = System.Console.Out;
            StringWriter output = new StringWriter();
            System.Console.SetOut(output);
            try
            {
                run();
            }
            finally
            {
                System.Console.SetOut(old);
            }
            return output.ToString();
        }

        public void Pause() { Activity.PerformPause(); }

        public void Resume() { Activity.PerformResume(); }

        // The game's singletons are created on first use; a new process starts without them.
        static void ResetStatics()
        {
            Assembly game = typeof(GameEngine).Assembly;
            // The old logger's writer is disposed here because the loop below only drops the
            // reference to the logger.
            FieldInfo loggerWriter = typeof(Logger).GetField("writer", BindingFlags.Instance | BindingFlags.NonPublic);
            object logger = typeof(Logger).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            if (logger != null)
                ((IDisposable)loggerWriter.GetValue(logger)).Dispose();
            // The old sounds and music players go as they would with their process: left to the finalizers, they would
            // unload their sound ids from the next game's pool (SoundEffect unloads through SoundPoolManager.Instance).
            object mixer = typeof(SoundPoolManager).GetField("eeMixer", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            if (mixer != null)
                ((IDisposable)mixer).Dispose();
            foreach (Type type in game.GetTypes())
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                {
                    // Only singleton-shaped fields are cleared: static, of the declaring class's
                    // own type, and not readonly or const.
                    if (!field.IsInitOnly && !field.IsLiteral && field.FieldType == type && !type.IsValueType)
                        field.SetValue(null, null);
                }
            }
        }
    }
}
