using System;

using Android.Media;

// Android audio stream.
internal class MusicPlayer : ValueRamp<AudioSource>
{
	// <summ>
	// Constructor.
	// </summ>
	public MusicPlayer ()
	{}

	// <summ>
	// Destructor, just invoke the non-event Dispose method.
	// </summ>
	~MusicPlayer ()
	{
		// The finalizer passes false, so the base Dispose is told it runs without managed
		// disposal.
		this.Dispose (false);
	}

	// Release resources
	protected override void Dispose (bool disposing)
	{
		// Makes the release happen only once, whether it is reached from Dispose or from the
		// finalizer.
		if (this.opDisposing)
			return;

		this.ibReleaseMusic ();

		this.opDisposing = true;

		base.Dispose (disposing);
	}

	private bool opValid;

	private float rgMusicVolume;

	private bool opDisposing;

	private MediaPlayer keMusic = new MediaPlayer ();

	// <summ>
	// Length of music in seconds.
	// </summ>

	public override float Duration {
		get {
			if (!this.opValid)
				return (0.0f);

			// MediaPlayer reports milliseconds, so 95000 ms becomes 95.0 s.
			return (this.keMusic.Duration / 1000f);
		}
	}

	// <summ>
	// Current position in music in seconds.
	// </summ>

	public override float Position {
		get {
			if (!this.opValid)
				return (0.0f);

			return (this.keMusic.CurrentPosition / 1000f);
		}
	}

	// <summ>
	// Tell if playing.
	// </summ>

	protected override bool IsEnabled {
		get {
			if (!this.opValid)
				return (false);

			return (this.keMusic.IsPlaying);
		}
	}

	// <summ>
	// Pause playback.
	// </summ>

	protected override void OnZeroReached ()
	{
		if (!this.opValid)
			return;

		if (!this.keMusic.IsPlaying)
			return;

		this.keMusic.Pause ();
	}

	// <summ>
	// Music volume, 0 to 100.
	// </summ>

	protected override float CurrentValue {
		get {
			if (!this.opValid)
				return (0.0f);

			return (this.rgMusicVolume);
		}

		set {
			if (!this.opValid)
				return;

			// The unclamped 0-100 value is kept for the getter, and only the player gets the
			// clamped 0-1 value: 150 is stored as 150 but sets volume 1.0.
			this.rgMusicVolume = value;

			value /= 100f;

			if (value < 0.0f)
				value = 0.0f;

			if (value > 1.0f)
				value = 1.0f;

			this.keMusic.SetVolume (value, value);
		}
	}

	// <summ>
	// Playback rate, fixed.
	// </summ>

	protected override float OutputLevel {
		get { return (1.0f); }
		set {}
	}

	// <summ>
	// Open the music asset and start looped playback.
	// </summ>

	protected override void BeginTransition (AudioSourceBase keSource, float rgVolume, float rgOffset)
	{
		// Reset comes first, so a failed open leaves the player idle with opValid false, and every
		// other member then returns early.
		this.keMusic.Reset ();

		this.opValid = false;

		AudioSource keObject = (AudioSource) keSource;

		if (!keObject.HasSource)
			return;

		if (keObject.Path == "")
			return;

		// The asset name is the path plus ".mp3", so "music/title" opens "music/title.mp3".
		string tcName = keObject.Path + ".mp3";

		try {
			using (Android.Content.Res.AssetFileDescriptor keDescriptor = AppHost.Instance.Activity.Assets.OpenFd (tcName)) {
				this.keMusic.SetDataSource (keDescriptor.FileDescriptor, keDescriptor.StartOffset, keDescriptor.Length);
			}
		} catch (Exception fcError) {
			Logger.Instance.LogWarning (StringTable.Get (46668) + tcName);
			Logger.Instance.LogWarning (StringTable.Get (46688) + fcError.Message);
			return;
		}

		this.keMusic.Prepare ();

		// opValid must be true before CurrentValue is set, because its setter ignores values while
		// invalid.
		this.opValid = true;

		this.keMusic.Looping = true;

		this.CurrentValue = rgVolume;

		this.keMusic.Start ();
	}

	// <summ>
	// Continue playback at level.
	// </summ>

	protected override void ApplyTarget (float rgLevel, float rgPosition)
	{
		if (!this.opValid)
			return;

		// If it is already playing there is nothing to resume, and the level is not reapplied.
		if (this.keMusic.IsPlaying)
			return;

		this.CurrentValue = rgLevel;

		this.keMusic.Start ();
	}

	// <summ>
	// Stop and release the player.
	// </summ>

	private void ibReleaseMusic ()
	{
		// Stop is called only on a prepared player, but Release runs in every case.
		if (this.opValid)
			this.keMusic.Stop ();

		this.keMusic.Release ();

		this.opValid = false;
	}
}
