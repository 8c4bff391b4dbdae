using System;

// A looping sound kept alive by scheduling it every frame; its player follows the loudest request and stops when none came
internal class VoiceGroup<TVoice, TEffect>
	where TVoice : VoiceBase<TEffect>
	where TEffect : EffectBase
{
	private bool opScheduled;
	private UInt32 tgAudio;
	private float rgVolume;
	private float rgRate = 1f;

	private bool opPlaying;
	private UInt32 tgPlayingAudio;

	public VoiceGroup ()
	{}

	// Forget the schedule and what is playing
	public void Reset ()
	{
		this.opScheduled = false;
		this.rgVolume = 0f;
		this.opPlaying = false;
	}

	// Ask for the audio this frame, the loudest request of the frame wins
	public void Schedule (UInt32 tgAudioIndex, float rgVolume, float rgRate)
	{
		// The first request of a frame is always taken. After that, only a strictly louder one
		// replaces it, so ties keep the earlier request.
		if (this.opScheduled && rgVolume <= this.rgVolume)
			return;

		this.opScheduled = true;
		this.tgAudio = tgAudioIndex;
		this.rgVolume = rgVolume;
		this.rgRate = rgRate;
	}

	// Called once a frame: start, follow or stop the looping player of this group
	public void Update (TVoice keVoice, float rgVolumeFactor, IResourceRegistry keOwner, UInt32 tgSlot)
	{
		float rgLevel = this.rgVolume * rgVolumeFactor;

		// No request this frame, or a zero level, stops the loop. The next request then restarts
		// it through PlayLoop.
		if (!this.opScheduled || rgLevel <= 0f) {
			if (this.opPlaying)
				keVoice.Stop ();

			this.opPlaying = false;
			this.opScheduled = false;
			return;
		}

		// The same audio keeps playing with only volume and rate updated. A different audio
		// restarts through PlayLoop.
		if (this.opPlaying && this.tgPlayingAudio == this.tgAudio) {
			keVoice.Volume = rgLevel;
			keVoice.PlaybackRate = this.rgRate;
		} else {
			keOwner.PlayLoop (tgSlot, this.tgAudio, rgLevel, this.rgRate);
			this.opPlaying = true;
			this.tgPlayingAudio = this.tgAudio;
		}

		// The request is cleared, so a loop must be scheduled every frame to keep playing.
		this.opScheduled = false;
		this.rgVolume = 0f;
	}
}
