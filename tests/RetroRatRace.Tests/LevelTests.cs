/*
 * Drives the game through the harness into the hub and the city map and checks steering, walls,
 * the valve, the barrier, the exit and results maps, pausing and map loading. Every test starts a
 * fresh game at the hub. The local EnterCity also asserts the intro tilt on the way into city.
 * Touches are screen pixels measured from the 1280x720 centre, so y=100 is above the rat and
 * x=1200 is to its right.
 */
using System;
using System.IO;
using Xunit;
using static RetroRatRace.Tests.GameHarness;

namespace RetroRatRace.Tests
{
    // Issue 7: the built-in maps load and the rat plays them (StartStopScreen → GameSession.Update/Draw).
    public class LevelTests
    {
        // Screen pixels (1280x720): the view is 200 units high and centred on the rat.
        const float CentreX = 640f, CentreY = 360f;

        /// <summary>
        /// Holds a touch above the rat until the hub's door ends the level. It then checks that
        /// city opens in IntroState with the renderer tilted to -500, and that the tilt is back at
        /// 0 once play starts.
        /// </summary>
        static void EnterCity(GameHarness h)
        {
            Assert.True(h.Hold(CentreX, 100f, () => Rat.State is ResultsState));
            Assert.True(h.RunUntil(() => LevelName == "city" && Rat.State is IntroState));
            Assert.Equal(-500f, GameSession.Instance.Renderer.Tilt);
            Assert.True(h.RunUntil(() => Rat.State is PlayState), "the intro tilt ends in play");
            Assert.Equal(0f, GameSession.Instance.Renderer.Tilt);
        }

        [Fact]
        public void HubDoorLeadsToCityWhoseExitShowsResultsAndTheirDoorLeadsHome()
        {
            GameHarness h = GameHarness.StartHub();
            Assert.Equal(0f, Rat.Position.Y);
            h.TouchDown(CentreX, 100f);
            h.Frames(30);
            Assert.True(Rat.Position.Y < -5f && Math.Abs(Rat.Position.X) < 0.5f, "a held touch above the rat runs it up");
            // Running about the hub must not start the session clock.
            Assert.Equal(0f, GameSession.Instance.ElapsedSeconds);
            h.TouchUp(CentreX, 100f);
            // Keycode 19 is Android's d-pad up.
            h.KeyDown(19);
            h.Frames(60);
            Assert.Equal(0f, Rat.Velocity.Length);
            h.KeyUp(19);
            EnterCity(h);

            Assert.True(h.Hold(CentreX, 100f, () => Rat.State is ResultsState), "city's exit straight up");
            float time = GameSession.Instance.ElapsedSeconds;
            // The clock counted only city's run, which must take between 1 and 6 seconds.
            Assert.True(time > 1f && time < 6f);
            // After city's exit the results map loads with the rat back at Y 0.
            Assert.True(h.RunUntil(() => Rat.State is PlayState && Rat.Position.Y == 0f), "the results map");
            Assert.Equal("suburban", LevelName);
            // The door sits up and to the left of centre: 210 pixels left and 160 up.
            Assert.True(h.Hold(CentreX - 210f, CentreY - 160f, () => Rat.State is ResultsState), "<<HUB>> door up-left");
            Assert.True(h.RunUntil(() => LevelName == "hub" && Rat.State is PlayState));
            EnterCity(h);
            // The best time kept through results, the hub and a second entry is the first run's
            // time.
            Assert.Equal(time, GameSession.Instance.BestTime);
        }

        // Issue 18: a gamepad's stick steers as BrakeRule reads it.
        [Fact]
        public void TheStickSteersTheRatAndLetGoItStopsSteering()
        {
            GameHarness h = GameHarness.StartHub();
            h.Stick(1f, 0f);
            h.Frames(60);
            // The stick is at full right, so after a second the rat must be well right and barely
            // off its row.
            Assert.True(Rat.Position.X > 20f && Math.Abs(Rat.Position.Y) < 2f, "held right, the rat runs right");
            float speed = Rat.Velocity.X;
            h.Stick(0f, 0f);
            h.Frames(30);
            // Letting the stick go leaves the speed unchanged to three decimal places: centring
            // the stick stops steering but does not brake.
            Assert.Equal(speed, Rat.Velocity.X, 3);
            // The stick's y is down-positive, so -1 is up.
            h.Stick(0f, -1f);
            h.Frames(30);
            Assert.True(Rat.Velocity.Y < 0f, "held up, it turns up");
        }

        [Fact]
        public void WallsBounceTheRatAndTheValveSlowsIt()
        {
            GameHarness h = GameHarness.StartHub();
            EnterCity(h);
            // A touch below centre runs the rat down towards the wall at y=60.
            h.TouchDown(CentreX, 700f);
            Assert.True(h.RunUntil(() => Rat.Velocity.Y < 0f, 300), "the bottom wall (y=60) turns the rat back");
            h.TouchUp(CentreX, 700f);
            // After the bounce the rat is still short of the wall by at least its size.
            Assert.True(Rat.Position.Y < 60f - RatController.Size);

            // The top-left corner tap is the same one the barrier test uses to self-destruct the
            // rat; the wait that follows is for city to start again with the rat back at X 0.
            h.Tap(29f, 29f);
            Assert.True(h.RunUntil(() => Rat.State is PlayState && Rat.Position.X == 0f));
            // A touch at the left edge runs the rat left, towards the valve.
            h.TouchDown(0f, CentreY);
            Assert.True(h.RunUntil(() => Rat.Velocity.X < -2f, 300));
            // The speed before the valve is kept so the slowdown after the bounce can be measured
            // against it.
            float speed = -Rat.Velocity.X;
            h.TouchUp(0f, CentreY);
            Assert.True(h.RunUntil(() => Rat.Velocity.X > 0f, 120), "the valve (x=-60) bounces it");
            Assert.True(Rat.Velocity.Length < speed * 0.6f, "and takes half its speed");
            Assert.True(Rat.Position.X > -60f);
        }

        [Fact]
        public void BarrierKillsTheRatAndTouchRestartsTheLevel()
        {
            GameHarness h = GameHarness.StartHub();
            EnterCity(h);
            // The touch at the right edge is held only until 0.3 s have passed; the rat keeps
            // running into the barrier after the touch is let go.
            Assert.True(h.Hold(1200f, CentreY, () => GameSession.Instance.ElapsedSeconds > 0.3f));
            Assert.True(h.RunUntil(() => Rat.State is SpinState, 300), "the live barrier (x=60) kills the rat");
            float time = GameSession.Instance.ElapsedSeconds;
            Assert.True(Rat.Position.X > 45f);
            Assert.True(h.RunUntil(() => Rat.State is AwaitInputState), "then 'touch to continue'");
            // The clock stays frozen from the death through the 'touch to continue' prompt.
            Assert.Equal(time, GameSession.Instance.ElapsedSeconds);
            h.Tap(CentreX, CentreY);
            Assert.True(h.RunUntil(() => Rat.State is IntroState));
            Assert.Equal("city", LevelName);
            Assert.Equal(0f, Rat.Position.X);
            // A tap restarts the same level with both the position and the clock reset.
            Assert.Equal(0f, GameSession.Instance.ElapsedSeconds);
            Assert.True(h.RunUntil(() => Rat.State is PlayState));

            // The chevron self-destructs the rat and the level starts again too.
            h.Tap(29f, 29f);
            Assert.True(Rat.State is ExitState);
            Assert.True(h.RunUntil(() => Rat.State is IntroState));
            Assert.Equal("city", LevelName);
        }

        [Fact]
        public void PauseGoesToTheMainMenuAndResumeComesBack()
        {
            GameHarness h = GameHarness.StartHub();
            // The top-right corner holds the pause button.
            h.Tap(1251f, 29f);
            Assert.True(h.RunUntil(() => h.Current is ResultsScreen && !GameEngine.Instance.ScreenManager.IsFading));
            // Pausing to the menu keeps the session running, so resume can go back to the same hub
            // and state.
            Assert.True(GameSession.Instance.IsRunning);
            ResultsScreen menu = (ResultsScreen)h.Current;
            h.TapChild(menu, (ChildWidget)Field(menu, "resumeButton"));
            Assert.True(h.RunUntil(() => h.Current is StartStopScreen && !GameEngine.Instance.ScreenManager.IsFading));
            Assert.Equal("hub", LevelName);
            Assert.True(Rat.State is PlayState);
        }

        [Fact]
        public void BuiltInMapsPassTheChecksumAndABadValueIsNamed()
        {
            GameHarness h = GameHarness.StartHub();
            foreach (string name in new[] { "hub", "city", "suburban", "country", "school", "park", "mall", "harbor", "factory", "airport" })
            {
                // Each built-in map must load under its own name without throwing.
                GameSession.Instance.StartLevel(false, Level.LevelId.First, name, "");
                Assert.Equal(name, LevelName);
            }
            // A bad value in a map stops loading with the map and the entity named.
            string dir = Path.Combine(h.FilesPath, "maps", "First");
            Directory.CreateDirectory(dir);
            // A map file under the files folder's maps/First is what StartLevel loads for school
            // here. Its y2 value is not a number, so loading must fail with an error naming the
            // map and the entity's text.
            File.WriteAllText(Path.Combine(dir, "school.xml"), "<map title=\"x\"><Segment x1=\"1\" y1=\"1\" x2=\"1\" y2=\"y\">k1</Segment></map>");
            EntityDefinitionException error = Assert.Throws<EntityDefinitionException>(() => GameSession.Instance.StartLevel(false, Level.LevelId.First, "school", ""));
            Assert.Contains("'school', Segment 'k1'", error.Message);
        }
    }
}
