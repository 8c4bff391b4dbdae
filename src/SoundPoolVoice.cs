// Container for a Sound Pool sound playback
internal class SoundPoolVoice : VoiceBase<SoundEffect>
{
	private int? keStreamId;

	private bool opDisposing;

	// <summ>
	// Constructor.
	// </summ>
	public SoundPoolVoice ()
	{}

	// <summ>
	// Destructor, just invoke the non-event Dispose method.
	// </summ>
	~SoundPoolVoice ()
	{
		this.Dispose (false);
	}

	// Release resources
	protected override void Dispose (bool disposing)
	{
		if (this.opDisposing)
			return;

		this.opDisposing = true;

		base.Dispose (disposing);
	}

	// <summ>
	// Play audio with volume and rate, optionally looped.
	// </summ>
	public override void Play (SoundEffect keAudio, float rgVolume, float rgRate, bool opLoop)
	{
		this.Stop ();

		if (keAudio.SoundId == null)
			return;

		int tgLoop;

		if (opLoop)
			tgLoop = -1;
		else
			tgLoop = 0;

		float rgVolumeScaled;

		rgVolumeScaled = rgVolume / 100f;

		this.keStreamId = SoundPoolManager.Instance.SoundPool.Play ( (int) keAudio.SoundId, rgVolumeScaled, rgVolumeScaled, 0, tgLoop, rgRate);

		if (this.keStreamId == 0)
			this.keStreamId = null;
	}

	// <summ>
	// Stop playback.
	// </summ>
	public override void Stop ()
	{
		if (this.keStreamId != null)
			SoundPoolManager.Instance.SoundPool.Stop ( (int) this.keStreamId);

		this.keStreamId = null;
	}

	// <summ>
	// Volume setter.
	// </summ>
	public override float Volume {
		set {
			if (this.keStreamId != null) {
				float rgLevel;

				rgLevel = (value / 100f);

				SoundPoolManager.Instance.SoundPool.SetVolume ( (int) this.keStreamId, rgLevel, rgLevel);
			}
		}
	}

	// <summ>
	// Playback rate setter.
	// </summ>
	public override float PlaybackRate {
		set {
			if (this.keStreamId != null) {
				SoundPoolManager.Instance.SoundPool.SetRate ( (int) this.keStreamId, value);
			}
		}
	}
}
