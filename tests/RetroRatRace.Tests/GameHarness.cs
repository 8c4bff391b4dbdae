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
        public const double FrameSeconds = 1.0 / 60.0;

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
            harness.FilesPath = filesPath ?? Path.Combine(Path.GetTempPath(), "rrr-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(harness.FilesPath);
            Android.Content.Context.FilesPath = harness.FilesPath;
            harness.Activity = new MainActivity();
            harness.Activity.PerformCreate(null);
            harness.Activity.PerformResume();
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
            KeyDown(keycode);
            KeyUp(keycode);
            Frames(1);
        }

        // Text as a soft keyboard sends it (one Multiple event carrying the characters).
        public void Type(string text)
        {
            Activity.Window.DecorView.DispatchKeyEvent(new KeyEvent(eventTime, text, 0, 0));
            Frames(1);
        }

        public void Pause() { Activity.PerformPause(); }

        public void Resume() { Activity.PerformResume(); }

        // The game's singletons are created on first use; a new process starts without them.
        static void ResetStatics()
        {
            Assembly game = typeof(GameEngine).Assembly;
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
                    if (!field.IsInitOnly && !field.IsLiteral && field.FieldType == type && !type.IsValueType)
                        field.SetValue(null, null);
                }
            }
        }
    }
}
