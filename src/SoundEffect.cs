using System;

// Container for a SoundPool audio
internal class SoundEffect : EffectBase
{
	private int? keSoundId;

	private bool opDisposing;

	// <summ>
	// Constructor.
	// </summ>
	public SoundEffect ()
	{}

	// <summ>
	// Destructor, just invoke the non-event Dispose method.
	// </summ>
	~SoundEffect ()
	{
		this.Dispose (false);
	}

	// Release asset.
	protected override void Dispose (bool disposing)
	{
		// Runs only once, even if both Dispose and the finalizer reach it.
		if (this.opDisposing)
			return;

		this.Unload ();

		this.opDisposing = true;

		base.Dispose (disposing);
	}

	// <summ>
	// Sound id in the pool, null if not loaded.
	// </summ>
	public int? SoundId {
		get { return (this.keSoundId); }
	}

	// <summ>
	// Audio status accessor.
	// </summ>
	public override bool IsLoaded {
		get { return (this.keSoundId != null); }
	}

	// <summ>
	// Audio release.
	// </summ>
	public override void Unload ()
	{
		if (this.keSoundId != null) {
			SoundPoolManager.Instance.SoundPool.Unload ( (int) this.keSoundId);

			this.keSoundId = null;
		}
	}

	// <summ>
	// Audio setter, loads the asset into the sound pool.
	// </summ>
	public override void Load (string tcName)
	{
		// Frees any earlier sound first. If loading throws, SoundId stays null and IsLoaded is
		// false.
		this.Unload ();

		try {
			// The asset name gets ".wav" appended. The descriptor is closed once SoundPool.Load
			// returns.
			using (Android.Content.Res.AssetFileDescriptor keDescriptor = AppHost.Instance.Activity.Assets.OpenFd (tcName + ".wav")) {
				this.keSoundId = SoundPoolManager.Instance.SoundPool.Load (keDescriptor, 1);
			}
		} catch (Exception fcError) {
			Logger.Instance.LogWarning (StringTable.Get (46686) + fcError.Message);
		}
	}
}
