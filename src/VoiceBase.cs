using System;

// Abstract base class for a player of sound effect assets
internal abstract class VoiceBase<T> : IDisposable
	where T : EffectBase
{
	// Play audio with volume (0 to 100) and rate, optionally looped
	public abstract void Play (T keAudio, float rgVolume, float rgRate, bool opLoop);

	// Stop playback
	public abstract void Stop ();

	// Volume setter, 0 to 100
	public abstract float Volume {
		set;
	}

	// Playback rate setter
	public abstract float PlaybackRate {
		set;
	}

	// Release all resources
	public void Dispose ()
	{
		this.Dispose (true);
		GC.SuppressFinalize (this);
	}

	// Release resources, a released player falls silent
	protected virtual void Dispose (bool disposing)
	{
		// Stop is called only on an explicit Dispose, not when disposing is false.
		if (disposing)
			this.Stop ();
	}

	protected VoiceBase ()
	{}
}
