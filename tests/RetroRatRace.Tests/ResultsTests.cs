/*
 * Plays levels through the harness by holding a screen point for the rat to run toward. It reads
 * the game's state back through ProgressStore, the main menu's private CompletionStatistics and,
 * by reflection, the entities of the current map. RunCity and the retry door give runs of known
 * speed, so the tests can check which medal and time are kept. The other tests check that medals
 * unlock the hub's door, that the gold flyover plays before the intro, and that a map whose
 * content was edited sends the game to the hub with a notice. Maps are edited by writing a changed
 * copy into the files folder.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;
using RetroRatRace.GameWorld;
using RetroRatRace.GameWorld.Entities.ResultsIntermission;
using static RetroRatRace.Tests.GameHarness;

namespace RetroRatRace.Tests
{
    // Issue 9: a level's exit shows the results map, keeps the medal and best time (ProgressStore), the main menu counts them.
    public class ResultsTests
    {
        // Screen pixels (1280x720); the view is centred on the rat. City: gold 6 s, silver 9 s, bronze 15 s.
        const float CentreX = 640f, CentreY = 360f;

        // The current map's entities (StartLevel adds the results panel, medal sparkles and flyover to them).
        static System.Collections.Generic.IEnumerable<GameEntity> MapEntities()
        {
            // Reaches private members: GameSession's currentLevel field, its non-public Entities
            // property and that group's Items dictionary, keyed by string. Renaming any of them
            // breaks Count and Entity.
            const BindingFlags Hidden = BindingFlags.Instance | BindingFlags.NonPublic;
            object level = Field(GameSession.Instance, "currentLevel");
            object group = level.GetType().GetProperty("Entities", Hidden).GetValue(level);
            return ((System.Collections.Generic.Dictionary<string, GameEntity>)group.GetType().GetProperty("Items", Hidden).GetValue(group)).Values;
        }

        static int Count<T>() where T : GameEntity
        {
            return System.Linq.Enumerable.Count(System.Linq.Enumerable.OfType<T>(MapEntities()));
        }

        static T Entity<T>() where T : GameEntity
        {
            // Returns null when the map has no entity of that type, which RunUntil relies on to
            // see the results panel appear or go.
            return System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.OfType<T>(MapEntities()));
        }

        // Runs city to its exit (first down to the bottom wall for detourFrames) and on to the results map.
        static float RunCity(GameHarness h, int detourFrames)
        {
            // Holding toward the bottom wall must not reach the results, so Hold runs all
            // detourFrames and returns false; the only effect is added time.
            if (detourFrames > 0)
                Assert.False(h.Hold(CentreX, 700f, () => false, detourFrames));
            Assert.True(h.Hold(CentreX, 100f, () => Rat.State is ResultsState));
            // Read as soon as the rat enters ResultsState, before the wait for the panel. The
            // tests later compare this value exactly with the stored best time.
            float time = GameSession.Instance.ElapsedSeconds;
            Assert.True(h.RunUntil(() => Entity<ResultsPanel>() != null));
            return time;
        }

        static CompletionStatistics MainMenuFigures(GameHarness h)
        {
            Assert.True(h.RunUntil(() => h.Current is ResultsScreen && !GameEngine.Instance.ScreenManager.IsFading));
            // The wait for the fade to end comes before reading the menu's private statistics
            // field.
            return (CompletionStatistics)Field(h.Current, "statistics");
        }

        [Fact]
        public void CityRunsKeepTheBestMedalAndTimeAndTheMainMenuCountsThem()
        {
            GameHarness h = GameHarness.StartCity();
            // A 300-frame detour lands between the gold and silver limits, 6 < t ≤ 9 seconds.
            float slow = RunCity(h, 300);
            ResultsPanel panel = Entity<ResultsPanel>();
            Assert.True(slow > 6f && slow <= 9f, "slow run " + slow);
            Assert.Equal(Medal.Silver, panel.EarnedMedal);
            Assert.Equal(Medal.Silver, ProgressStore.Instance.GetMedal(Level.LevelId.First, "city"));
            Assert.Equal(slow, ProgressStore.Instance.GetScore(Level.LevelId.First, "city"));
            Assert.StartsWith("You won a silver medal!\nGold needs 6.00 seconds.", Field(panel, "text").ToString());
            Assert.True(ComponentHub.Instance.StartStopScreen.IsAvailable, "a new medal pauses for the reward");

            // The results map's <<RETRY>> door (up-right) plays city again: faster is gold and the new best time.
            Assert.True(h.RunUntil(() => Rat.State is PlayState));
            // Holding up-right at (850, 200) walks the rat into the retry door. The next wait lets
            // city load again with the results panel gone.
            Assert.True(h.Hold(850f, 200f, () => Rat.State is ResultsState));
            Assert.True(h.RunUntil(() => Rat.State is PlayState && Entity<ResultsPanel>() == null));
            // Before the fast run, city's map label still shows the silver from the first run.
            Assert.Equal(Medal.Silver, Field(Entity<MedalMapLabel>(), "_medal"));
            float fast = RunCity(h, 0);
            Assert.True(fast < 6f, "fast run " + fast);
            Assert.Equal(Medal.Gold, Entity<ResultsPanel>().EarnedMedal);
            Assert.Equal(Medal.Gold, ProgressStore.Instance.GetMedal(Level.LevelId.First, "city"));
            Assert.Equal(fast, ProgressStore.Instance.GetScore(Level.LevelId.First, "city"));

            // Slower again: a lesser medal this run, the gold and the better time are kept.
            Assert.True(h.RunUntil(() => Rat.State is PlayState));
            Assert.True(h.Hold(850f, 200f, () => Rat.State is ResultsState));
            Assert.True(h.RunUntil(() => Rat.State is PlayState && Entity<ResultsPanel>() == null));
            RunCity(h, 300);
            Assert.Equal(Medal.Silver, Entity<ResultsPanel>().EarnedMedal);
            // EarnedMedal is this run's result and BestMedal the one kept, and the stored time
            // stays the fast run's.
            Assert.Equal(Medal.Gold, Entity<ResultsPanel>().BestMedal);
            Assert.Equal(Medal.Gold, ProgressStore.Instance.GetMedal(Level.LevelId.First, "city"));
            Assert.Equal(fast, ProgressStore.Instance.GetScore(Level.LevelId.First, "city"));

            // The pause icon opens the main menu: 1 of 9 maps with each medal = 3 of 27 steps.
            h.Tap(1251f, 29f);
            CompletionStatistics figures = MainMenuFigures(h);
            // A gold also counts for bronze and silver, so city's gold alone gives 1/9 in each
            // column. That is 3 of 27 steps, or 11.1%, shown as "11".
            Assert.Equal("11 1/9 1/9 1/9", figures.PercentageCompleteText + " " + figures.BronzeCompleteText + " " + figures.SilverCompleteText + " " + figures.GoldCompleteText);

            // Read back after a restart.
            h = h.Restart();
            figures = MainMenuFigures(h);
            Assert.Equal("11 1/9 1/9 1/9", figures.PercentageCompleteText + " " + figures.BronzeCompleteText + " " + figures.SilverCompleteText + " " + figures.GoldCompleteText);
            Assert.Equal(Medal.Gold, ProgressStore.Instance.GetMedal(Level.LevelId.First, "city"));
            Assert.Equal(fast, ProgressStore.Instance.GetScore(Level.LevelId.First, "city"));
        }

        // A built-in map saved in the files folder is read first; attributes are not in its checksum.
        static void EditMap(GameHarness h, string name, string from, string to)
        {
            string dir = Path.Combine(h.FilesPath, "maps", "First");
            Directory.CreateDirectory(dir);
            // Asserting that the text is present stops a mistaken edit from silently leaving the
            // copy unchanged.
            string map = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", "maps", "First", name + ".xml"));
            Assert.Contains(from, map);
            File.WriteAllText(Path.Combine(dir, name + ".xml"), map.Replace(from, to));
        }

        [Fact]
        public void MedalsUnlockDoorsAndMakeTheMainMenuFigures()
        {
            GameHarness h = GameHarness.StartHub();
            // Holding right either reaches the results or carries the rat past x 280. Since the
            // door spans 250..270, crossing it while still playing shows that it is locked.
            Assert.True(h.Hold(1200f, CentreY, () => Rat.State is ResultsState || Rat.Position.X > 280f, 300));
            Assert.True(Rat.State is PlayState, "the hub's suburban door (x 250..270) is locked until city has a medal");

            ProgressStore.Instance.SetMedal(Level.LevelId.First, "school", Medal.Bronze);
            ProgressStore.Instance.SetMedal(Level.LevelId.First, "city", Medal.Gold);
            ProgressStore.Instance.SetMedal(Level.LevelId.First, "suburban", Medal.Silver);
            // The hub's own medal is set too, but it does not count toward the figures below.
            ProgressStore.Instance.SetMedal(Level.LevelId.First, "hub", Medal.Gold);
            GameSession.Instance.StartLevel(false, Level.LevelId.First, "hub", "");
            Assert.True(h.RunUntil(() => Rat.State is PlayState));
            Assert.True(h.Hold(1200f, CentreY, () => Rat.State is ResultsState, 300), "now it opens");

            // Bronze or better on 3 of the 9 timed maps, silver on 2, gold on 1: 6 of 27 steps.
            h.Tap(1251f, 29f);
            // School bronze, city gold and suburban silver give 3 at bronze or better, 2 at silver
            // or better and 1 gold: 6 of 27 steps, or 22.2%, shown as "22".
            CompletionStatistics figures = MainMenuFigures(h);
            // The menu draws the figure, then label 41 after it.
            Assert.Equal("22 3/9 2/9 1/9", figures.PercentageCompleteText + " " + figures.BronzeCompleteText + " " + figures.SilverCompleteText + " " + figures.GoldCompleteText);
            Assert.Equal("% complete", Label(41u));
            Assert.Equal(6f / 27f, figures.PercentageCompleteDecimal, 4);
        }

        [Fact]
        public void ARewardDoorPlaysItsFlyoverThenTheIntro()
        {
            GameHarness h = GameHarness.StartHub();
            // Only an attribute changes, so the edited map still plays, now with a gold flyover
            // before its results.
            EditMap(h, "city", "preresultseffect=\"None\"", "preresultseffect=\"GoldFlyover\"");
            h.EnterCity();
            RunCity(h, 0);
            Assert.Equal(Medal.Gold, Entity<ResultsPanel>().EarnedMedal);
            // The rat waits in NoOpState while the flame row, jets and sparkles play. It is still
            // waiting after 60 frames and only reaches the intro within 900 more.
            Assert.Same(NoOpState.Instance, Rat.State);
            Assert.Equal(1, Count<OffsetFlameRow>());
            Assert.Equal(8, Count<FlameJet>());
            Assert.Equal(2, Count<MedalSparkle>());
            Assert.False(GameSession.Instance.IsPendingReward);
            h.Frames(60);
            Assert.Same(NoOpState.Instance, Rat.State);
            Assert.True(h.RunUntil(() => Rat.State is IntroState, 900), "all flames burst: the intro");
            Assert.True(h.RunUntil(() => Rat.State is PlayState));
            Assert.Equal(Medal.Gold, ProgressStore.Instance.GetMedal(Level.LevelId.First, "city"));
        }

        [Fact]
        public void AChangedBuiltInMapFallsBackToTheHubWithANoticeWhoseButtonsWork()
        {
            GameHarness h = GameHarness.StartHub();
            // Unlike an attribute, changing segment content makes the game refuse the map, so
            // starting city puts the rat in the hub instead.
            EditMap(h, "city", "</Segment>", "0</Segment>");
            // More information opens the web page; Online name the name entry; Main menu the main menu.
            string[] buttons = { "moreButton", "optionsButton", "backButton" };
            GameScreen[] next = { ComponentHub.Instance.ExtrasScreen, ComponentHub.Instance.CreateProfileScreen, ComponentHub.Instance.ResultsScreen };
            for (int i = 0; i < buttons.Length; i++)
            {
                GameSession.Instance.StartLevel(false, Level.LevelId.First, "city", "");
                Assert.Equal("hub", LevelName);
                Assert.True(h.RunUntil(() => h.Current is ExtrasScreen && !GameEngine.Instance.ScreenManager.IsFading));
                // The notice is read as a GlowButtonBase, so each button can be fetched by its
                // field name and tapped.
                GlowButtonBase notice = (GlowButtonBase)h.Current;
                h.TapChild(notice, (ChildWidget)Field(notice, buttons[i]));
                h.Frames(30);
                Assert.Same(next[i], h.Current);
                Assert.Single(h.Activity.StartedIntents);
                // Switching away before the next pass means the wait for ExtrasScreen only
                // succeeds once the notice is shown again.
                GameEngine.Instance.ScreenManager.SwitchTo(ComponentHub.Instance.StartStopScreen, 0f, 0f);
            }
        }
    }
}
