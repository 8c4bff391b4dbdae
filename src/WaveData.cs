using System;

// The PCM sample layouts a wave file can hold.
internal enum WaveFormat
{
	Mono8,
	Mono16,
	Stereo8,
	Stereo16
}

// The samples of one wave file with their layout and sampling rate.
internal class WaveData
{
	public	readonly	WaveFormat	Format;
	public	readonly	int		SampleRate;
	public	readonly	byte []		Data;

	public WaveData (WaveFormat keFormat, int tgSampleRate, byte [] koData)
	{
		Format = keFormat;
		SampleRate = tgSampleRate;
		Data = koData;
	}

	// Layout of samples with this many channels and bits per sample.
	public static WaveFormat GetFormat (int tgChannels, int tgBits)
	{
		// Only 1 or 2 channels at 8 or 16 bits are accepted. Every other combination throws
		// NotSupportedException.
		if (tgChannels == 1) {
			if (tgBits == 8)
				return (WaveFormat.Mono8);
			if (tgBits == 16)
				return (WaveFormat.Mono16);
		} else if (tgChannels == 2) {
			if (tgBits == 8)
				return (WaveFormat.Stereo8);
			if (tgBits == 16)
				return (WaveFormat.Stereo16);
		}
		throw new NotSupportedException ("The specified sound format is not supported.");
	}
}
