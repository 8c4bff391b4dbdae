using System;

using Android.Media;

// Platform audio mixer, encapsulates SoundPool.
internal class SoundPoolManager : SoundManagerBase<SoundPoolVoice, SoundEffect, MusicPlayer, AudioSource>
{
	private static SoundPoolManager eeMixer;

	private SoundPool keMixer;

	private SoundPoolManager () : base (true)
	{}

	// <summ>
	// The one and only mixer for the application, managed as a singleton.
	// </summ>

	public static SoundPoolManager Instance {
		get {
			if (eeMixer == null) {
				eeMixer = new SoundPoolManager ();
			}

			return (eeMixer);
		}
	}

	public SoundPool SoundPool {
		get { return (this.keMixer); }
	}

	// <summ>
	// Called by super to init native system.
	// </summ>

	protected override bool CreatePool (UInt32 tgMaxMix)
	{
		this.keMixer = new SoundPool ( (int) tgMaxMix, Stream.Music, 0);
		return (true);
	}

	// <summ>
	// Called by super to close native system.
	// </summ>

	protected override void ReleasePool ()
	{
		this.keMixer.Release ();
		this.keMixer.Dispose ();

		this.keMixer = null;
	}
}
