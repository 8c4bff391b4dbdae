/*
 * Each test starts the game through GameHarness and drives audio calls and frames. It then checks
 * the [music] and [sound] lines captured by Printed, the pool's Streams and the music levels
 * IMotionTracker reports. Time is counted in frames at 60 a second, so a fade of 2 takes 120
 * frames, and the music tests choose frame counts that land mid-fade or past its end.
 */
using System.Linq;
using Android.Media;
using Xunit;
using static RetroRatRace.Tests.GameHarness;

namespace RetroRatRace.Tests
{
// Sounds and music through SoundPoolManager (GameEngine.Audio / PlatformHost) as the game joins them:
// loaded by Navigator's queue, ticked by GameEngine.RefreshHost each frame, played at the volumes of the settings.
public class AudioTests
{
	/// <summary>
	/// Gives the last entry of the pool's Streams; the tests call it right after PlayEffect to read
	/// the stream that call added.
	/// </summary>
	static SoundPool.PlayingStream LastStream()
	{
		return SoundPoolManager.Instance.SoundPool.Streams.Last();
	}

	[Fact]
	public void TheMenuMusicStartsOnTheMainMenuAndFollowsTheMusicVolume()
	{
		GameHarness game = null;
		// Start runs inside Printed because the menu music's start line is printed during
		// start-up.
		string output = Printed(() => game = GameHarness.Start());
		IMotionTracker audio = GameEngine.Instance.Audio;

		Assert.Contains("[music] start menu.mp3 (looping)", output);
		Assert.True(audio.IsMusicActive(0u));
		Assert.Equal(80f, audio.DefaultMusicVolume());
		// The menu music fades in from silence, so the level is polled for up to 200 frames until
		// it reaches the default of 80.
		Assert.True(game.RunUntil(() => audio.PrimaryMusicLevel == 80f, 200));

		// the volumes are a profile's settings; without a profile loaded they stay at the defaults
		audio.MusicVolume = 40f;
		game.Frames(1);
		Assert.Equal(80f, audio.PrimaryMusicLevel);
		GameEngine.Instance.Profiles.Create("Rat");
		// Set again once a profile exists, and one frame later the level follows it to 40.
		audio.MusicVolume = 40f;
		game.Frames(1);
		Assert.Equal(40f, audio.PrimaryMusicLevel);
	}

	[Fact]
	public void AnEffectReachesThePoolScaledByTheEffectsVolume()
	{
		GameHarness game = GameHarness.Start();
		IMotionTracker audio = GameEngine.Instance.Audio;
		GameEngine.Instance.Profiles.Create("Rat");

		audio.EffectsVolume = 60f;
		game.Frames(1);
		// Worked volume: 50 at an effects volume of 60 gives 0.5 × 0.6 = 0.3 on each side; the
		// rate 0.5 is passed on as it is, and 0 means no loop.
		string output = Printed(() => audio.PlayEffect(0u, 0u, 50f, 0.5f));
		SoundPool.PlayingStream stream = LastStream();
		Assert.Equal("wallhit.wav", stream.Name);
		Assert.Equal(0.3f, stream.LeftVolume, 3);
		Assert.Equal(0.3f, stream.RightVolume, 3);
		Assert.Equal(0.5f, stream.Rate);
		Assert.Equal(0, stream.Loop);
		Assert.Contains("[sound] start wallhit.wav volume 0.3/0.3 rate 0.5", output);

		Assert.Equal(100f, audio.DefaultEffectsVolume());
		game.Frames(1);
		audio.PlayEffect(0u, 2u, 50f);
		Assert.Equal("explode.wav", LastStream().Name);
		// The expected 0.5 is 50 at an effects volume of 100 (0.5 × 1.0), not at the 60 set above.
		Assert.Equal(0.5f, LastStream().LeftVolume, 3);
	}

	[Fact]
	public void AMusicChangeCrossFadesOverItsFramesAndStopsTheOldTrack()
	{
		GameHarness game = GameHarness.Start();
		IMotionTracker audio = GameEngine.Instance.Audio;
		Assert.True(game.RunUntil(() => audio.PrimaryMusicLevel == 80f, 200));

		// as GameSession.FocusOnPlayer does for a level's music: fade over 2 (seconds of 60 frames)
		string output = Printed(() =>
		{
			audio.SwitchMusic(1u, 100f, 2f, false);
			game.Frames(60);
		});
		Assert.Contains("[music] start game1.mp3 (looping)", output);
		Assert.True(audio.IsMusicActive(1u));
		// 60 of the fade's 120 frames is halfway, so the old track is near 40 of its 80 and the
		// new one near 40 of 80, hence the 35..45 window.
		Assert.InRange(audio.PrimaryMusicLevel, 35f, 45f);
		Assert.InRange(audio.SecondaryMusicLevel, 35f, 45f);
		// The old track is only paused once the fade is over.
		Assert.DoesNotContain("menu.mp3", output);

		// 60 + 65 = 125 frames passes the 120-frame fade: the old player is at 0 and paused, the
		// new one at 80.
		output = Printed(() => game.Frames(65));
		Assert.Contains("[music] pause menu.mp3", output);
		Assert.Equal(0f, audio.PrimaryMusicLevel);
		Assert.Equal(80f, audio.SecondaryMusicLevel);

		// the same music again doesn't restart it; back to the menu's music resumes its paused player
		output = Printed(() => audio.SwitchMusic(1u, 100f, 2f, false));
		// An empty capture shows that nothing was started or paused.
		Assert.Equal("", output);
		output = Printed(() =>
		{
			audio.SwitchMusic(0u, 100f, 2f, false);
			// 125 frames again covers a whole fade back.
			game.Frames(125);
		});
		Assert.Contains("[music] start menu.mp3 (looping)", output);
		Assert.Contains("[music] pause game1.mp3", output);
		Assert.Equal(80f, audio.PrimaryMusicLevel);
	}

	[Fact]
	public void AMissingSoundOrMusicFileIsLoggedAndPlayGoesOn()
	{
		GameHarness game = GameHarness.Start();
		IMotionTracker audio = GameEngine.Instance.Audio;
		IEventQueue queue = GameEngine.Instance.LoadQueue;

		queue.Post(6u, "nosuch", true);
		queue.PostNow(5u, "nosuchmusic");
		// Flush runs the queued loads, so their log lines exist before the asserts.
		queue.Flush();
		string log = Logger.Instance.Buffer.ToString();
		Assert.Contains("Could not load a sound: ", log);
		Assert.Contains("Sound 6 did not load and was dropped.", log);

		int streams = SoundPoolManager.Instance.SoundPool.Streams.Length;
		audio.PlayEffect(0u, 6u, 50f);
		// An unchanged count shows that playing the dropped sound 6 added no stream.
		Assert.Equal(streams, SoundPoolManager.Instance.SoundPool.Streams.Length);

		string output = Printed(() =>
		{
			audio.SwitchMusic(5u, 100f, 2f, false);
			game.Frames(10);
			audio.PlayEffect(0u, 0u, 50f);
		});
		// The missing music is reported when SwitchMusic tries to open it, and the effect after it
		// still starts.
		Assert.Contains("Could not open music file nosuchmusic.mp3", Logger.Instance.Buffer.ToString());
		Assert.Contains("[sound] start wallhit.wav", output);
	}

	[Fact]
	public void AMusicThatFailsToOpenOnAPlayerThatHadPlayedLeavesItSilent()
	{
		GameHarness game = GameHarness.Start();
		IMotionTracker audio = GameEngine.Instance.Audio;
		GameEngine.Instance.LoadQueue.PostNow(5u, "nosuchmusic");
		GameEngine.Instance.LoadQueue.Flush();
		Assert.True(game.RunUntil(() => audio.PrimaryMusicLevel == 80f, 200));

		// the menu's player, still fading out, is the one the missing track goes to
		audio.SwitchMusic(1u, 100f, 2f, false);
		// 30 frames is a quarter of the fade, so the menu's player is still fading out when track
		// 5 is switched to.
		game.Frames(30);
		string output = Printed(() => audio.SwitchMusic(5u, 100f, 2f, false));
		Assert.Contains("[music] stop menu.mp3", output);
		// The failed open stops that player outright, leaving the level at 0 rather than fading
		// it.
		Assert.Equal(0f, audio.PrimaryMusicLevel);
	}

	[Fact]
	public void InPlayTheLevelMusicAndEngineLoopRunAndTheRatHittingAWallSounds()
	{
		string output = Printed(() =>
		{
			GameHarness game = GameHarness.StartHub();
			// steer up and to the right, into the hub's inner wall
			game.TouchDown(1000, 0);
			// The rat is steered for up to 600 frames (10 seconds of game time) until a wallhit
			// stream shows up in the pool.
			Assert.True(game.RunUntil(() => SoundPoolManager.Instance.SoundPool.Streams.Any(s => s.Name == "wallhit.wav"), 600));
			game.TouchUp(1000, 0);
		});
		Assert.Contains("[music] start game1.mp3 (looping)", output);
		Assert.Contains("[music] pause menu.mp3", output);
		Assert.Contains("[sound] start engine.wav (looping)", output);
		Assert.Contains("[sound] start wallhit.wav", output);
	}
}
}
