// Issue 4: the app starts through MainActivity, loads and reaches the main menu; input reaches the screen in front.
using System.IO;
using Android.Gms.Ads;
using Android.Views;
using Xunit;

namespace RetroRatRace.Tests
{
    /// <summary>
    /// Each test starts the app with GameHarness and drives it with taps, keys and frames, then
    /// checks the screen in front, the engine state and the log file.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// Opened with FileShare.ReadWrite so the log can be read while the running game still
        /// holds it open for writing.
        /// </summary>
        static string ReadLog(GameHarness h)
        {
            using (FileStream stream = new FileStream(Path.Combine(h.FilesPath, "log.txt"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        [Fact]
        public void StartsThroughMainActivityAndReachesTheMainMenuAfterLoading()
        {
            GameHarness h = GameHarness.Start();
            Assert.IsType<ResultsScreen>(h.Current);

            // OnCreate: fullscreen without a title, the game view and the ad banner sized from the display, the ad requested.
            Assert.True(h.Activity.Window.HasFeature(WindowFeatures.NoTitle));
            Assert.Equal(WindowManagerFlags.Fullscreen, h.Activity.Window.Attributes.Flags & WindowManagerFlags.Fullscreen);
            ViewGroup layout = (ViewGroup)h.Activity.Window.DecorView;
            Assert.Same(h.View, layout.GetChildAt(0));
            AdView ad = (AdView)layout.GetChildAt(1);
            Assert.Equal(54, ad.AdSize.Height); // 720 px / (320 dpi / 160) * 0.15
            Assert.Contains(AdRequest.DeviceIdEmulator, ad.LastRequest.TestDevices);

            // Every sprite/font sheet and tile atlas, sound and music track is loaded; the log is in the files folder.
            for (uint sheet = 0u; sheet < 8u; sheet++)
                Assert.True(GameEngine.Instance.Clock.IsVisited(sheet));
            // Each loaded file counts once in both totals: with one sound missing,
            // AFileThatFailsToLoadIsLoggedAndDropped sees 18 instead of 19.
            Assert.Equal(19u, GameEngine.Instance.LoadQueue.PendingCount);
            Assert.Equal(19u, GameEngine.Instance.LoadQueue.TickCount);
            Assert.Contains("Loading music game4 into slot 4.", ReadLog(h));

            // A tap on Start reaches the main menu, which starts the game.
            h.Settle();
            h.Tap(640f, 360f);
            Assert.IsType<StartStopScreen>(h.Current);

            // OnPause stops the game view's frames, OnResume lets them run again.
            h.Pause();
            Assert.False(h.View.RunFrame(GameHarness.FrameSeconds));
            h.Resume();
            Assert.True(h.View.RunFrame(GameHarness.FrameSeconds));
        }

        [Fact]
        public void LoadingGoesOnByTheProfilesInTheFilesFolder()
        {
            // A fresh folder for each run, so profile folders left by other runs cannot change
            // what loading finds.
            string files = Path.Combine(Path.GetTempPath(), "rrr-test-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(files, "profiles", "Ann"));
            GameHarness h = GameHarness.Start(files);
            // With exactly one profile folder, loading opens that profile by itself.
            Assert.Equal("Ann", GameEngine.Instance.Profiles.ProfileName);

            Directory.CreateDirectory(Path.Combine(files, "profiles", "Bob"));
            // With two profile folders, loading stops at the save slot menu and opens neither of
            // them.
            h = h.Restart(false);
            Assert.True(h.RunUntil(() => !GameEngine.Instance.ScreenManager.IsActive(ComponentHub.Instance.Navigator)));
            Assert.IsType<SaveSlotMenu>(h.Current);
            Assert.False(GameEngine.Instance.Profiles.IsOpen);
        }

        [Fact]
        public void AStartAfterStopMakesTheGameViewAndLoadsAgain()
        {
            GameHarness h = GameHarness.Start();
            GameEngine.Instance.Stop();
            // A new activity created after Stop gets the same game view as its first child, and
            // loading runs again until the results screen is in front.
            MainActivity activity = new MainActivity();
            activity.PerformCreate(null);
            activity.PerformResume();
            Assert.Same(h.View, ((ViewGroup)activity.Window.DecorView).GetChildAt(0));
            Assert.True(h.RunUntil(() => h.Current is ResultsScreen));
        }

        [Fact]
        public void TheIconIdIsTheAppsDrawable()
        {
            Assert.Equal(Inertia.Resource.Drawable.Icon, AppResources.Drawable.IconId);
        }

        [Fact]
        public void AFileThatFailsToLoadIsLoggedAndDropped()
        {
            // The asset folder is copied without click.wav and the asset root is pointed at the
            // copy. The finally block puts the root back, so later tests load the full set even
            // when an assert fails.
            string assets = Android.Content.Res.AssetManager.RootPath;
            string copy = Path.Combine(Path.GetTempPath(), "rrr-assets-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(copy);
            foreach (string file in Directory.GetFiles(assets))
                if (Path.GetFileName(file) != "click.wav")
                    File.Copy(file, Path.Combine(copy, Path.GetFileName(file)));
            Android.Content.Res.AssetManager.RootPath = copy;
            try
            {
                GameHarness h = GameHarness.Start();
                string log = ReadLog(h);
                Assert.Contains("Could not load a sound: click.wav", log);
                // The missing file is logged, its sound slot 4 is left out of the host, and both
                // load totals drop by one, from 19 to 18.
                Assert.Contains("Sound 4 did not load and was dropped.", log);
                Assert.False(GameEngine.Instance.PlatformHost.Contains(4u));
                Assert.Equal(18u, GameEngine.Instance.LoadQueue.PendingCount);
                Assert.Equal(18u, GameEngine.Instance.LoadQueue.TickCount);
            }
            finally
            {
                Android.Content.Res.AssetManager.RootPath = assets;
            }
        }

        [Fact]
        public void InputIsDroppedWhileTheScreensFadeAndDeliveredAfter()
        {
            GameHarness h = GameHarness.Start();
            TurnQueue screens = GameEngine.Instance.ScreenManager;
            Assert.True(screens.IsFading); // the main menu is still fading in

            // Just after start the screens are still fading, so this tap and this Back change
            // nothing.
            h.Tap(640f, 360f);
            h.Key((int)Keycode.Back);
            Assert.IsType<ResultsScreen>(h.Current);

            h.Settle();
            h.Key((int)Keycode.Back); // Back: TurnQueue → GameEngine.ToggleConsole → the console
            Assert.IsType<MenuPanel>(h.Current);

            h.Settle();
            // Typed text and Enter reach the console that Back opened; the help command writes its
            // list to the logger's buffer.
            h.Type("help");
            h.Key((int)Keycode.Enter);
            Assert.Contains("Available Console Commands:", Logger.Instance.Buffer.ToString());
        }

        /// <summary>
        /// A non-blocking screen that only keeps the last primary and secondary touch-up states it
        /// is given.
        /// </summary>
        class TouchRecorder : GameScreen
        {
            public TouchState Primary, Secondary;
            public override void OnEnter() { }
            public override void OnUpdate() { }
            public override void OnPause() { }
            public override void OnDraw(ISpriteBatch batch) { }
            public override bool IsBlocking { get { return false; } }
            public override void OnPrimaryTouchUp(uint pointer, TouchState touch) { Primary = touch; }
            public override void OnSecondaryTouchUp(uint pointer, TouchState touch) { Secondary = touch; }
        }

        [Fact]
        public void AReleasedTouchCarriesHowLongItWasHeld()
        {
            GameHarness h = GameHarness.Start();
            TouchRecorder screen = new TouchRecorder();
            GameEngine.Instance.ScreenManager.SwitchTo(screen, 0f, 0f);
            h.TouchDown(640f, 360f);
            // Ten frames pass between press and release, so time goes by while the touch is held.
            h.Frames(10);
            h.TouchUp(640f, 360f);
            // The primary state's Timestamp must lie between 0 and the secondary state's
            // Timestamp.
            Assert.InRange(screen.Primary.Timestamp, 0L, screen.Secondary.Timestamp);
        }
    }
}
