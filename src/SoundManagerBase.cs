/*
 * Mixes short effects and looped music over a native pool that a subclass opens in CreatePool and
 * closes in ReleasePool. Effects and music sources live in lists indexed by the caller, which
 * LoadEffect and SetMusicSource grow on demand. Effects play on sixteen pairs of alternating
 * stereo voices or on sixteen resource voices driven by VoiceGroup schedules. Refresh and
 * TickMusic carry the per-update work: Refresh pushes the effects volume into the resource groups,
 * and TickMusic advances both music players. Music alternates between two players, so the outgoing
 * track can fade while the incoming one starts.
 */
using System;
using System.Collections.Generic;

// Abstract base class for a sound pool mixer with effect players and two music players
internal abstract class SoundManagerBase<TVoice, TEffect, TMusicPlayer, TMusicSource> : IResourceRegistry, IMotionTracker, IDisposable
	where TVoice : VoiceBase<TEffect>, new ()
	where TEffect : EffectBase, new ()
	where TMusicPlayer : ValueRamp<TMusicSource>, new ()
	where TMusicSource : AudioSourceBase, new ()
{
	private List<TEffect> keAudios;
	private List<TMusicSource> keStreams;

	private const int tgMaxStereo = 16;
	private const int tgMaxResource = 16;

	private TMusicPlayer keMusicPrimary;
	private TMusicPlayer keMusicSecondary;
	private TMusicPlayer keMusicActive;

	private bool opDisposing;

	// Abstract method to init native system
	protected abstract bool CreatePool (UInt32 tgMaxMix);

	// Abstract method to close native system
	protected abstract void ReleasePool ();

	private float rgVolumeFactor = 1f;
	private float rgMusicVolumeLast = 100f;

	private TVoice[] keStereoPlayersA = new TVoice[tgMaxStereo];
	private TVoice[] keStereoPlayersB = new TVoice[tgMaxStereo];
	private bool[] opStereoToggle = new bool[tgMaxStereo];

	private TVoice[] keResourcePlayers = new TVoice[tgMaxResource];
	private VoiceGroup<TVoice, TEffect>[] keResourceGroups = new VoiceGroup<TVoice, TEffect>[tgMaxResource];

	// Constructor, init native system and allocate players
	public SoundManagerBase (bool opInit)
	{
		// With opInit false, every list, player and voice stays null, and each public method falls
		// through its null or index guard.
		if (!opInit)
			return;

		// If CreatePool fails, the lists stay null as well. Because the players and lists are only
		// filled in this branch, a non-null keAudios implies every voice and group slot is
		// allocated.
		if (this.CreatePool (32)) {
			for (UInt32 tgI=0; tgI<tgMaxStereo; tgI++) {
				this.keStereoPlayersA[tgI] = new TVoice ();
				this.keStereoPlayersB[tgI] = new TVoice ();
			}

			for (UInt32 tgI=0; tgI<tgMaxResource; tgI++) {
				this.keResourcePlayers[tgI] = new TVoice ();
				this.keResourceGroups[tgI] = new VoiceGroup<TVoice, TEffect> ();
			}

			this.keMusicPrimary = new TMusicPlayer ();
			this.keMusicSecondary = new TMusicPlayer ();
			this.keAudios = new List<TEffect> ();
			this.keStreams = new List<TMusicSource> ();
		}
	}

	// Destructor, just invoke the non-event Dispose method
	~SoundManagerBase ()
	{
		this.Dispose (false);
	}

	// Release all resources
	public void Dispose ()
	{
		this.Dispose (true);
		GC.SuppressFinalize (this);
	}

	// Release all memory, called from destructor or Dispose
	protected virtual void Dispose (bool disposing)
	{
		if (this.opDisposing)
			return;

		// The finalizer path skips the managed cleanup and only sets the flag. ReleasePool runs
		// last because SoundEffect.Unload and the voices still call into the pool while they are
		// being disposed.
		if (disposing) {
			if (this.keStereoPlayersA != null)
				foreach (TVoice keObject in this.keStereoPlayersA) {
					if (keObject != null)
						keObject.Dispose ();
				}

			if (this.keStereoPlayersB != null)
				foreach (TVoice keObject in this.keStereoPlayersB) {
					if (keObject != null)
						keObject.Dispose ();
				}

			if (this.keResourcePlayers != null)
				foreach (TVoice keObject in this.keResourcePlayers) {
					if (keObject != null)
						keObject.Dispose ();
				}

			if (this.keAudios != null)
				foreach (TEffect keObject in this.keAudios) {
					if (keObject != null)
						keObject.Dispose ();
				}

			if (this.keMusicPrimary != null)
				this.keMusicPrimary.Dispose ();

			if (this.keMusicSecondary != null)
				this.keMusicSecondary.Dispose ();

			if (this.keStreams != null)
				foreach (TMusicSource keObject in this.keStreams) {
					if (keObject != null)
						keObject.ReleaseNow ();
				}

			this.ReleasePool ();
		}

		this.opDisposing = true;
	}

	// Stop all looping players and reset both music players
	public void Clear ()
	{
		// keAudios works as the sign that construction succeeded, so the resource voices and
		// groups can be indexed here without further checks.
		if (this.keAudios != null)
			for (UInt32 tgI=0; tgI<tgMaxResource; tgI++) {
				this.keResourcePlayers[tgI].Stop ();
				this.keResourceGroups[tgI].Reset ();
			}

		if (this.keMusicPrimary != null)
			this.keMusicPrimary.Reset ();

		if (this.keMusicSecondary != null)
			this.keMusicSecondary.Reset ();
	}

	// Release the active music
	public void Flush ()
	{
		// Only the player that SwitchMusic last started is released, and nothing happens before
		// the first switch.
		if (this.keMusicActive != null)
			this.keMusicActive.Release ();
	}

	// Called by update to update sound
	public void Refresh ()
	{
		if (this.keAudios == null)
			return;

		// Settings hold volume as 0 to 100, so 50 becomes a factor of 0.5. PlayEffect also reads
		// this factor, which stays at 1 until Refresh has run once.
		this.rgVolumeFactor = this.EffectsVolume / 100f;

		for (UInt32 tgI=0; tgI<tgMaxResource; tgI++)
			this.keResourceGroups[tgI].Update (this.keResourcePlayers[tgI], this.rgVolumeFactor, this, tgI);
	}

	// Play audio looped on a resource player
	public void PlayLoop (UInt32 tgResourceIndex, UInt32 tgAudioIndex, float rgVolume, float rgRate)
	{
		if (!this.ibResourceIndexValid (tgResourceIndex))
			return;

		if (!this.ibAudioIndexValid (tgAudioIndex))
			return;

		if (rgVolume <= 0.0f)
			return;

		if (rgRate <= 0.0f)
			return;

		this.keResourcePlayers[tgResourceIndex].Play (this.keAudios[ (int) tgAudioIndex], rgVolume, rgRate, true);
	}

	// Called by update to update music
	public void TickMusic ()
	{
		// Reading MusicVolume can rescale both players before they tick, when the stored setting
		// has changed since the last read.
		float rgScale = this.MusicVolume / 100f;

		if (this.keMusicPrimary != null)
			this.keMusicPrimary.Tick (rgScale);

		if (this.keMusicSecondary != null)
			this.keMusicSecondary.Tick (rgScale);
	}

	// Get count of audios
	public UInt32 EffectCount {
		get {
			if (this.keAudios == null)
				return (0);

			return ( (UInt32) this.keAudios.Count);
		}
	}

	// Tell if audio is loaded
	public bool Contains (UInt32 tgAudioIndex)
	{
		if (this.keAudios == null)
			return (true);

		if (!this.ibAudioIndexValid (tgAudioIndex))
			return (false);

		return (this.keAudios[ (int) tgAudioIndex].IsLoaded);
	}

	// Unload audio
	public void Remove (UInt32 tgAudioIndex)
	{
		if (this.keAudios == null)
			return;

		if (!this.ibAudioIndexValid (tgAudioIndex))
			return;

		this.keAudios[ (int) tgAudioIndex].Unload ();
	}

	// Set audio
	public void LoadEffect (UInt32 tgAudioIndex, string tgShortName)
	{
		if (this.keAudios == null)
			return;

		// This pads the list with empty effects up to the index. For example, with a count of 2,
		// index 4 adds three entries and then loads only the last one.
		while (this.keAudios.Count < tgAudioIndex + 1)
			this.keAudios.Add (new TEffect ());

		TEffect keItem = this.keAudios[ (int) tgAudioIndex];

		Logger.Instance.LogWarning (StringTable.Get (46488) + tgShortName + StringTable.Get (46472) + tgAudioIndex + StringTable.Get (6642));

		keItem.Load (tgShortName);
	}

	// Get count of music sources
	public UInt32 SourceCount {
		get {
			if (this.keStreams == null)
				return (0);

			return ( (UInt32) this.keStreams.Count);
		}
	}

	// Tell if music source is set
	public bool HasMusicSource (UInt32 tgMusicIndex)
	{
		if (this.keStreams == null)
			return (true);

		if (!this.ibMusicIndexValid (tgMusicIndex))
			return (false);

		return (this.keStreams[ (int) tgMusicIndex].HasSource);
	}

	// Clear music source
	public void ClearMusicSource (UInt32 tgMusicIndex)
	{
		if (this.keStreams == null)
			return;

		if (!this.ibMusicIndexValid (tgMusicIndex))
			return;

		this.keStreams[ (int) tgMusicIndex].Clear ();
	}

	// Set music source
	public void SetMusicSource (UInt32 tgMusicIndex, string tgShortName)
	{
		if (this.keStreams == null)
			return;

		// This grows the list the same way as LoadEffect, so unset slots hold sources whose
		// HasSource is false.
		while (this.keStreams.Count < tgMusicIndex + 1)
			this.keStreams.Add (new TMusicSource ());

		TMusicSource keItem = this.keStreams[ (int) tgMusicIndex];

		Logger.Instance.LogWarning (StringTable.Get (46513) + tgShortName + StringTable.Get (46472) + tgMusicIndex + StringTable.Get (6642));

		keItem.SetPath (tgShortName);
	}

	// Reset sound volume to default
	public float DefaultEffectsVolume ()
	{
		GameEngine.Instance.DefaultTheme.Write (StringTable.Get (46497), GameEngine.Instance.DefaultEffectsVolume, true);

		return (GameEngine.Instance.DefaultEffectsVolume);
	}

	// Get or set sound volume
	public float EffectsVolume {
		get {
			if (!GameEngine.Instance.Profiles.IsOpen)
				return (GameEngine.Instance.DefaultEffectsVolume);

			// The stored value is read as an int, and the setter truncates to int, so fractional
			// volumes are lost.
			return (GameEngine.Instance.DefaultTheme.ReadInt (StringTable.Get (46497), GameEngine.Instance.DefaultEffectsVolume));
		}

		set {
			GameEngine.Instance.DefaultTheme.Write (StringTable.Get (46497), (int) value, true);
		}
	}

	// Play audio on alternating stereo players
	public void PlayEffect (UInt32 tgStereoIndex, UInt32 tgAudioIndex, float rgVolume, float rgRate = 1f)
	{
		TVoice keObject;

		if (!this.ibStereoIndexValid (tgStereoIndex))
			return;

		if (!this.ibAudioIndexValid (tgAudioIndex))
			return;

		if (rgVolume <= 0.0f)
			return;

		if (rgRate <= 0.0f)
			return;

		// The first call on a channel uses voice B, the next uses A, and so on. Because Play stops
		// its voice first, a new sound cuts off only the sound from two calls earlier.
		if (this.opStereoToggle[tgStereoIndex])
			keObject = this.keStereoPlayersA[tgStereoIndex];
		else
			keObject = this.keStereoPlayersB[tgStereoIndex];

		this.opStereoToggle[tgStereoIndex] = !this.opStereoToggle[tgStereoIndex];

		// Only the per-call volume is scaled by the effects factor here. Voice.Play then maps 0 to
		// 100 onto the pool's 0 to 1 range.
		keObject.Play (this.keAudios[ (int) tgAudioIndex], rgVolume * this.rgVolumeFactor, rgRate, false);
	}

	// Play audio with distance fade
	public void PlayEffectAtDistance (UInt32 tgStereoIndex, UInt32 tgAudioIndex, float rgVolume, float rgRange, float rgDistance, float rgRate = 1f)
	{
		this.PlayEffect (tgStereoIndex, tgAudioIndex, this.ibGetDistFade (rgVolume, rgRange, rgDistance), rgRate);
	}

	// Schedule audio on a resource player group
	public void ScheduleLoop (UInt32 tgResourceIndex, UInt32 tgAudioIndex, float rgVolume, float rgRate = 1f)
	{
		if (!this.ibResourceIndexValid (tgResourceIndex))
			return;

		if (!this.ibAudioIndexValid (tgAudioIndex))
			return;

		if (rgVolume <= 0.0f)
			return;

		if (rgRate <= 0.0f)
			return;

		// The sound is only queued here. The group starts or updates the resource voice on the
		// next Refresh.
		this.keResourceGroups[tgResourceIndex].Schedule (tgAudioIndex, rgVolume, rgRate);
	}

	// Schedule audio with distance fade
	public void ScheduleLoopAtDistance (UInt32 tgResourceIndex, UInt32 tgAudioIndex, float rgVolume, float rgRange, float rgDistance, float rgRate = 1f)
	{
		this.ScheduleLoop (tgResourceIndex, tgAudioIndex, this.ibGetDistFade (rgVolume, rgRange, rgDistance), rgRate);
	}

	// Reset music volume to default
	public float DefaultMusicVolume ()
	{
		GameEngine.Instance.DefaultTheme.Write (StringTable.Get (46559), GameEngine.Instance.DefaultMusicVolume, true);

		return (GameEngine.Instance.DefaultMusicVolume);
	}

	// Get or set music volume, rescales both music players when it changed
	public float MusicVolume {
		get {
			float rgVolume;

			if (!GameEngine.Instance.Profiles.IsOpen)
				rgVolume = GameEngine.Instance.DefaultMusicVolume;
			else
				rgVolume = GameEngine.Instance.DefaultTheme.ReadInt (StringTable.Get (46559), GameEngine.Instance.DefaultMusicVolume);

			// The getter rescales the players by the ratio of new to previous volume. For example,
			// going from 80 to 40 scales both players by 0.5. The setter never rescales, so the
			// change only reaches the players on the next read.
			if (this.rgMusicVolumeLast != rgVolume) {
				float rgScale;

				// When the previous volume is 0, dividing is impossible, so the players are scaled
				// to 0 instead.
				if (this.rgMusicVolumeLast == 0f)
					rgScale = 0f;
				else
					rgScale = rgVolume / this.rgMusicVolumeLast;

				if (this.keMusicPrimary != null)
					this.keMusicPrimary.Scale (rgScale);

				if (this.keMusicSecondary != null)
					this.keMusicSecondary.Scale (rgScale);

				this.rgMusicVolumeLast = rgVolume;
			}

			return (rgVolume);
		}

		set {
			GameEngine.Instance.DefaultTheme.Write (StringTable.Get (46559), (int) value, true);
		}
	}

	// Switch music, fading out the active player and starting the other one
	public void SwitchMusic (UInt32 tgMusicIndex, float rgVolume, float rgFade, bool opRestart)
	{
		if (!this.ibMusicIndexValid (tgMusicIndex))
			return;

		// Starting from the secondary player means the first switch always flips to the primary.
		if (this.keMusicActive == null)
			this.keMusicActive = this.keMusicSecondary;

		// Asking again for the music already playing does nothing unless opRestart forces a new
		// start.
		if (this.IsMusicActive (tgMusicIndex) && !opRestart)
			return;

		// The outgoing player fades over the same time the incoming one uses, so both run at once
		// during a crossfade.
		this.keMusicActive.Stop (rgFade);

		if (this.keMusicActive == this.keMusicPrimary)
			this.keMusicActive = this.keMusicSecondary;
		else
			this.keMusicActive = this.keMusicPrimary;

		// The track index is passed along so that IsMusicActive can later ask the player which
		// index it owns.
		this.keMusicActive.Begin (this.keStreams[ (int) tgMusicIndex], tgMusicIndex, rgVolume, rgFade, opRestart, this.MusicVolume / 100f);
	}

	// Tell if music is the active one
	public bool IsMusicActive (UInt32 tgMusicIndex)
	{
		if (this.keMusicActive == null)
			return (false);

		return (this.keMusicActive.IsOwnedBy (tgMusicIndex));
	}

	// Get length of active music
	public float MusicDuration {
		get {
			if (this.keMusicActive == null)
				return (0f);

			return (this.keMusicActive.Duration);
		}
	}

	// Get current position in active music
	public float MusicPosition {
		get {
			if (this.keMusicActive == null)
				return (0f);

			return (this.keMusicActive.Position);
		}
	}

	// Set playback rate of active music
	public float MusicPlaybackRate {
		set {
			if (this.keMusicActive == null)
				return;

			this.keMusicActive.Level = value;
		}
	}

	// Get level of first music player
	public float PrimaryMusicLevel {
		get { return (this.keMusicPrimary.Value); }
	}

	// Get level of second music player
	public float SecondaryMusicLevel {
		get { return (this.keMusicSecondary.Value); }
	}

	private bool ibStereoIndexValid (UInt32 tgIndex)
	{
		if (this.keStereoPlayersA == null || this.keStereoPlayersB == null)
			return (false);

		if (tgIndex >= tgMaxStereo)
			return (false);

		return (true);
	}

	private bool ibResourceIndexValid (UInt32 tgIndex)
	{
		if (this.keResourcePlayers == null)
			return (false);

		if (tgIndex >= tgMaxResource)
			return (false);

		return (true);
	}

	private bool ibAudioIndexValid (UInt32 tgIndex)
	{
		if (this.keAudios == null)
			return (false);

		if (tgIndex >= this.keAudios.Count)
			return (false);

		return (true);
	}

	private bool ibMusicIndexValid (UInt32 tgIndex)
	{
		if (this.keStreams == null)
			return (false);

		if (tgIndex >= this.keStreams.Count)
			return (false);

		return (true);
	}

	// Fade volume by distance within range
	private float ibGetDistFade (float rgVolume, float rgRange, float rgDistance)
	{
		// A negative distance counts the same as a positive one, so listeners on either side fade
		// alike.
		if (rgDistance < 0f)
			rgDistance = -rgDistance;

		// This check comes first, so distance 0 with a range of 0 or less returns 0 rather than
		// full volume.
		if (rgDistance >= rgRange)
			return (0f);

		if (rgDistance <= 0f)
			return (rgVolume);

		if (rgRange <= 0f)
			return (0f);

		// Volume falls linearly with distance. For example, volume 80, range 10 and distance 5
		// gives 80 × (1 − 0.5) = 40.
		return (rgVolume * (1f - rgDistance / rgRange));
	}
}
