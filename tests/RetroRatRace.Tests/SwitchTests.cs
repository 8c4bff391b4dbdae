using System.Collections;
using System.IO;
using Xunit;
using static RetroRatRace.Tests.GameHarness;
using Medal = RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal;
using SwitchStates = GameEntity.SwitchStates;

namespace RetroRatRace.Tests
{
    // Issue 8: switch signals between map pieces, wired by PlayableLevel.Initialize and run by its Update/UpdateRat as GameSession.Update does.
    public class SwitchTests
    {
        // Writes a custom map (entities' keys are their names here) and loads it as the game does.
        static PlayableLevel Load(GameHarness h, string name, string body)
        {
            // Maps go under maps/Custom so PlayableLevel can load them with LevelId.Custom; the
            // zero times keep the map's timing attributes present but unset.
            string dir = Path.Combine(h.FilesPath, "maps", "Custom");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, name + ".xml"), "<map title=\"t\" cameratarget=\"1\" leveltime=\"0\" goldtime=\"0\" silvertime=\"0\" bronzetime=\"0\">" + body + "</map>");
            PlayableLevel level = new PlayableLevel(Level.LevelId.Custom, name, true);
            level.Initialize();
            // The rat is reset only after the level is built, so every test starts it the same way
            // whatever the map holds.
            Rat.Reset(0f);
            return level;
        }

        /// <summary>
        /// Reads each set's private mItems, entities first, then lines, then wires.
        /// </summary>
        static System.Collections.Generic.IEnumerable<DictionaryEntry> Items(Level level)
        {
            foreach (string set in new[] { "entities", "lines", "wires" })
            {
                foreach (DictionaryEntry e in (IDictionary)Field(Field(level, set), "mItems"))
                    yield return e;
            }
        }

        /// <summary>
        /// The first key match wins in that order, so a name used in two sets yields the entity; an
        /// unknown key gives null.
        /// </summary>
        static T Get<T>(Level level, string key) where T : GameEntity
        {
            foreach (DictionaryEntry e in Items(level))
                if ((string)e.Key == key)
                    return (T)e.Value;
            return null;
        }

        // One game tick of the level with the rat at (x, y): GameSession.Update's currentLevel.Update then UpdateRat.
        static void Tick(PlayableLevel level, float x, float y, int ticks = 1)
        {
            // Damping before and after the single nudge and advance leaves the rat at (x, y) at
            // rest, so the level sees where it is but no speed.
            Rat.Damp(1f);
            Rat.Nudge(new Vector(x - Rat.Position.X, y - Rat.Position.Y), 25f);
            Rat.Advance();
            Rat.Damp(1f);
            for (int i = 0; i < ticks; i++)
            {
                // Each tick is 1/60 s, so 40 ticks are about 0.67 s, more than the pads' 0.5 s
                // reset delay.
                level.Update(1f / 60f);
                level.UpdateRat(Rat, GameEngine.Instance.Audio);
            }
        }

        // City as a user plays it (main menu Start → hub → the city door → straight up): the pad on the way (y -120..-100)
        // switches off the barrier across the way (y=-225); the rat runs on to the exit
        // (the pad also starts, through a NOT gate and a counter, a 3 s timer that closes the barrier again; the rat is out by then).
        [Fact]
        public void CityPadOpensTheBarrierOnTheWayUp()
        {
            GameHarness h = GameHarness.StartCity();
            PlayableLevel city = (PlayableLevel)Field(GameSession.Instance, "currentLevel");
            Switch barrier = null;
            DelayedSignalSwitch timer = null;
            foreach (DictionaryEntry e in Items(city))
            {
                if (e.Value is Switch && ((Switch)e.Value).Start.Y == -225f)
                    barrier = (Switch)e.Value;
                // The last DelayedSignalSwitch found is kept; the city map has one, the timer the
                // pad starts.
                timer = e.Value as DelayedSignalSwitch ?? timer;
            }
            Assert.True(barrier.IsSolid);
            h.TouchDown(640f, 100f);
            Assert.True(h.RunUntil(() => !barrier.IsSolid, 300));
            // The pad spans y -120..-100; the bounds allow one ImpulseStrength of movement past
            // either edge.
            Assert.InRange(Rat.Position.Y, -120f - RatController.ImpulseStrength, -100f + RatController.ImpulseStrength); // on the pad
            Assert.Equal(GameEntity.YesNo.Yes, timer.IsRunning);
            // The touch is still held, so the rat keeps going up through the open barrier.
            Assert.True(h.RunUntil(() => Rat.State is ResultsState, 600), "and the rat reaches the exit");
            h.TouchUp(640f, 100f);
        }

        // In city a valve hit (x=-60) sends Off along the lamp at y=40 to the live barrier right of the start (x=60).
        [Fact]
        public void CityValveHitSwitchesTheRightBarrierOff()
        {
            GameHarness h = GameHarness.StartCity();
            PlayableLevel city = (PlayableLevel)Field(GameSession.Instance, "currentLevel");
            Switch barrier = null;
            foreach (DictionaryEntry e in Items(city))
                if (e.Value is Switch && ((Switch)e.Value).Start.X == 60f)
                    barrier = (Switch)e.Value;
            Assert.True(barrier.IsSolid);
            h.TouchDown(0f, 360f);
            // The rat's x velocity turning positive is taken as the valve hit.
            Assert.True(h.RunUntil(() => Rat.Velocity.X > 0f, 300), "the valve bounces the rat");
            h.TouchUp(0f, 360f);
            Assert.False(barrier.IsSolid);
        }

        // A valve that slows the rat (loss 0.5) touched by the rat at rest leaves it at rest, and passes its signal on
        // at its start too: here to a barrier that ends there.
        [Fact]
        public void ValveTouchedAtRestSwitchesABarrierAtItsStart()
        {
            GameHarness h = GameHarness.Start();
            PlayableLevel level = Load(h, "valve", "<Valve x1=\"-20\" y1=\"-10\" x2=\"-20\" y2=\"10\" velocitylossdecimal=\"0.5\" switchstatesent=\"Off\">v</Valve>" +
                "<Switch x1=\"-60\" y1=\"-10\" x2=\"-20\" y2=\"-10\" switchstate=\"On\">b</Switch>");
            // This puts the rat 6 units right of the valve at x=-20; the barrier "b" ends at the
            // valve's start (-20, -10).
            Tick(level, -14f, 0f);
            // Halving a speed of zero leaves zero.
            Assert.Equal(0f, Rat.Velocity.Length);
            Assert.False(Get<Switch>(level, "b").IsSolid);
        }

        // pad → lamp → counter (3) → lamp → NOT gate → lamp → barrier; the counter also starts a timer (0.5 s) wired to the barrier.
        const string PadMap =
            "<Switch x1=\"150\" y1=\"0\" x2=\"150\" y2=\"50\" switchstate=\"On\">b</Switch>" +
            "<Lamp x1=\"10\" y1=\"-40\" x2=\"40\" y2=\"-40\">l1</Lamp><Lamp x1=\"60\" y1=\"-40\" x2=\"90\" y2=\"-40\">l2</Lamp>" +
            "<Lamp x1=\"110\" y1=\"-40\" x2=\"150\" y2=\"0\">l3</Lamp><Lamp x1=\"50\" y1=\"-30\" x2=\"50\" y2=\"90\">l4</Lamp>" +
            "<Lamp x1=\"60\" y1=\"100\" x2=\"150\" y2=\"50\">l5</Lamp>" +
            "<RepeatingSwitch x=\"-10\" y=\"-50\" width=\"20\" height=\"20\" switchstatesent=\"On\" isrepeatable=\"Yes\" resetdelayseconds=\"0.5\">pad</RepeatingSwitch>" +
            "<SignalCounter x=\"40\" y=\"-50\" width=\"20\" height=\"20\" signalsrequired=\"3\" switchstatesent=\"On\">c</SignalCounter>" +
            "<SignalConverter x=\"90\" y=\"-50\" width=\"20\" height=\"20\" signalconvertertype=\"NotGate\">g</SignalConverter>" +
            "<DelayedSignalSwitch x=\"40\" y=\"90\" width=\"20\" height=\"20\" isrunning=\"No\" delayseconds=\"0.5\" signalswitchsent=\"On\">t</DelayedSignalSwitch>";

        [Fact]
        public void PadCountedThroughANotGateOpensTheBarrierAndTheTimerClosesItAgain()
        {
            GameHarness h = GameHarness.Start();
            PlayableLevel level = Load(h, "pads", PadMap);
            Switch barrier = Get<Switch>(level, "b");
            // The counter needs 3 Ons, so the barrier stays solid through the first two presses.
            for (int press = 1; press <= 3; press++)
            {
                Assert.True(barrier.IsSolid);
                Tick(level, 0f, -40f);
                if (press < 3)
                    Tick(level, 0f, -40f, 40); // held on the pad it is pressed once
                // Stepping off for 40 ticks (about 0.67 s) lets the pad reset before the next
                // press.
                Tick(level, 0f, 0f, 40);
            }
            // The third On passes the counter, and the NOT gate turns it into Off.
            Assert.Equal(SwitchStates.Off, barrier.SwitchState);
            Assert.False(barrier.IsSolid);

            // The timer the counter started counts only while the rat moves (HasVelocity), not while it stands off the start.
            Tick(level, 0f, 20f, 60);
            Assert.False(barrier.IsSolid);
            Rat.Nudge(new Vector(0f, 1f), 1f);
            // 30 updates of 1/60 s make exactly the timer's 0.5 s; UpdateRat is left out, so the
            // rat does not press anything.
            for (int i = 0; i < 30; i++)
            {
                Assert.False(barrier.IsSolid);
                level.Update(1f / 60f);
            }
            Assert.True(barrier.IsSolid, "the timer sends On after its 0.5 s");

            // Past its count every On passes; an Off resets the count.
            Tick(level, 0f, -40f);
            Assert.False(barrier.IsSolid);
            // The pad now sends Off, which reaches the counter and resets its count.
            Get<RepeatingSwitch>(level, "pad").SwitchState = SwitchStates.Off;
            // The barrier is set solid again directly, so the next On that gets through would
            // show.
            barrier.OnSwitchChanged(SwitchStates.On, 0f, 0u);
            Tick(level, 0f, 0f, 40);
            Tick(level, 0f, -40f);
            Get<RepeatingSwitch>(level, "pad").SwitchState = SwitchStates.On;
            Tick(level, 0f, 0f, 40);
            // This is On number 1 of 3 after the reset, so nothing passes.
            Tick(level, 0f, -40f);
            Assert.True(barrier.IsSolid, "one On after the reset is not enough");

            // The counter's threshold saved by the editor reads back.
            new DocumentHost(Level.LevelId.Custom, "pads", true).SaveTo(Level.LevelId.Custom, "pads2");
            Assert.Equal(3, Get<SignalCounter>(new PlayableLevel(Level.LevelId.Custom, "pads2", true), "c").SignalsRequired);
        }

        [Fact]
        public void GateModesAndPadTakingSignals()
        {
            GameHarness h = GameHarness.Start();
            PlayableLevel level = Load(h, "gate",
                "<Switch x1=\"150\" y1=\"0\" x2=\"150\" y2=\"50\" switchstate=\"Off\">b</Switch>" +
                "<Lamp x1=\"10\" y1=\"-40\" x2=\"90\" y2=\"-40\">l1</Lamp><Lamp x1=\"110\" y1=\"-40\" x2=\"150\" y2=\"0\">l2</Lamp>" +
                "<RepeatingSwitch x=\"-10\" y=\"-50\" width=\"20\" height=\"20\" switchstatesent=\"On\" isrepeatable=\"Yes\" resetdelayseconds=\"0\">pad</RepeatingSwitch>" +
                "<SignalConverter x=\"90\" y=\"-50\" width=\"20\" height=\"20\">g</SignalConverter>");
            Switch barrier = Get<Switch>(level, "b");
            SignalConverter gate = Get<SignalConverter>(level, "g");
            // A converter with no signalconvertertype attribute reads as NoChange.
            Assert.Equal(SignalConverter.SignalConverterType.NoChange, gate.ConverterType);
            var cases = new[] {
                (SignalConverter.SignalConverterType.NoChange, SwitchStates.On), (SignalConverter.SignalConverterType.NotGate, SwitchStates.Off),
                (SignalConverter.SignalConverterType.OnSender, SwitchStates.On), (SignalConverter.SignalConverterType.OffSender, SwitchStates.Off),
                (SignalConverter.SignalConverterType.OnOffSender, SwitchStates.On) };
            foreach (var c in cases)
            {
                gate.ConverterType = c.Item1;
                Tick(level, 0f, -40f);
                // With resetdelayseconds 0, a single tick off the pad is enough before the next
                // press.
                Tick(level, 0f, 0f);
                Assert.Equal(c.Item2, barrier.SwitchState);
            }
            // OnOffSender keeps alternating; its last case sent On, so it goes on with Off.
            foreach (SwitchStates expected in new[] { SwitchStates.Off, SwitchStates.On, SwitchStates.Off })
            {
                Tick(level, 0f, -40f);
                Tick(level, 0f, 0f);
                Assert.Equal(expected, barrier.SwitchState);
            }

            // An incoming Off presses the pad (the rat on it sends nothing); an incoming On releases it.
            RepeatingSwitch pad = Get<RepeatingSwitch>(level, "pad");
            pad.OnSwitchChanged(SwitchStates.Off, 32f, 0u);
            Rat.Nudge(new Vector(0f, -40f), 25f);
            Rat.Advance();
            Rat.Damp(1f);
            // Only UpdateRat runs, so the rat is on the pad with no level update in between.
            level.UpdateRat(Rat, GameEngine.Instance.Audio);
            Assert.Equal(SwitchStates.Off, barrier.SwitchState);
            pad.OnSwitchChanged(SwitchStates.On, 32f, 0u);
            level.UpdateRat(Rat, GameEngine.Instance.Audio);
            // Released by the On, the pad is pressed by the rat again, and the alternating gate
            // now sends On.
            Assert.Equal(SwitchStates.On, barrier.SwitchState);
        }

        // A loop pad → counter (1) → gate → back into the counter: each hop adds 8 to the duration; depth 100 ends it.
        [Fact]
        public void ASignalLoopStopsAtDepthHundred()
        {
            GameHarness h = GameHarness.Start();
            PlayableLevel level = Load(h, "loop",
                "<Lamp x1=\"10\" y1=\"-40\" x2=\"40\" y2=\"-40\">l0</Lamp><Lamp x1=\"60\" y1=\"-40\" x2=\"90\" y2=\"-40\">la</Lamp><Lamp x1=\"100\" y1=\"-30\" x2=\"50\" y2=\"-30\">lb</Lamp>" +
                "<RepeatingSwitch x=\"-10\" y=\"-50\" width=\"20\" height=\"20\" switchstatesent=\"On\" isrepeatable=\"Yes\" resetdelayseconds=\"0\">pad</RepeatingSwitch>" +
                "<SignalCounter x=\"40\" y=\"-50\" width=\"20\" height=\"20\" signalsrequired=\"1\" switchstatesent=\"On\">c</SignalCounter>" +
                "<SignalConverter x=\"90\" y=\"-50\" width=\"20\" height=\"20\" signalconvertertype=\"NoChange\">g</SignalConverter>");
            Tick(level, 0f, -40f);
            // Worked number: the counter was last reached at hop 98, 32 + 8·98 = 816. The gate,
            // two hops earlier at 96, gets 800. From the counter, la is hop 99 and the gate would
            // be hop 100, so the loop stops there.
            Assert.Equal(32f + 8f * 98f, Get<SignalCounter>(level, "c").Duration);
            Assert.Equal(32f + 8f * 96f, Get<SignalConverter>(level, "g").Duration);
        }

        // A door locked by "city" lets the rat through and sends nothing; once city has a medal it is solid and its Reset
        // (PlayableLevel.Complete, at the end of the intro) sends Off; so does a medal label of a map with a medal.
        [Fact]
        public void DoorLockedUntilItsMapHasAMedalAndResetsSendOff()
        {
            GameHarness h = GameHarness.Start();
            const string map =
                "<Switch x1=\"-20\" y1=\"-50\" x2=\"0\" y2=\"-50\" switchstate=\"On\">bd</Switch><Switch x1=\"65\" y1=\"-50\" x2=\"85\" y2=\"-50\" switchstate=\"On\">bm</Switch>" +
                "<Lamp x1=\"0\" y1=\"-80\" x2=\"0\" y2=\"-50\">ld</Lamp><Lamp x1=\"65\" y1=\"-80\" x2=\"65\" y2=\"-50\">lm</Lamp>" +
                "<MenuButton x=\"-15\" y=\"-100\" width=\"30\" height=\"20\" destinationmapname=\"city\" unlockedbymapname=\"city\">door</MenuButton>" +
                "<VisibleLevelCounter x=\"50\" y=\"-100\" width=\"30\" height=\"20\" mapname=\"city\">medal</VisibleLevelCounter>";
            PlayableLevel level = Load(h, "lock", map);
            // Complete runs the entities' Reset, the step where the door and the medal label may
            // send.
            level.Complete();
            Assert.False(Get<LevelNode>(level, "door").IsSolid);
            Assert.True(Get<Switch>(level, "bd").IsSolid && Get<Switch>(level, "bm").IsSolid);

            ProgressStore.Instance.SetMedal(Level.LevelId.Custom, "city", Medal.Bronze);
            // The level is loaded again so the door and the label read the medal that was just
            // stored.
            level = Load(h, "lock", map);
            level.Complete();
            Assert.True(Get<LevelNode>(level, "door").IsSolid);
            Assert.False(Get<Switch>(level, "bd").IsSolid);
            Assert.False(Get<Switch>(level, "bm").IsSolid);
        }
    }
}
