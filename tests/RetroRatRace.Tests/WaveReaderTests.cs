/*
 * Builds small WAVE streams in memory with MakeWave and passes them to WaveReader.ReadWave,
 * checking the parsed layout, rate and sample bytes, or the exception thrown. WaveData.GetFormat
 * is called directly to check the layouts it rejects.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

// WaveReader parses a RIFF/WAVE stream into its sample layout, rate and samples.
public class WaveReaderTests
{
	static MemoryStream MakeWave(string riff, short channels, short bits, int rate, byte[] samples, int fmtExtra = 0, byte[] chunk = null)
	{
		MemoryStream stream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(stream, Encoding.ASCII);
		writer.Write(Encoding.ASCII.GetBytes(riff));
		writer.Write(36 + samples.Length);
		writer.Write(Encoding.ASCII.GetBytes("WAVE"));
		writer.Write(Encoding.ASCII.GetBytes("fmt "));
		writer.Write(16 + fmtExtra);
		writer.Write((short)1);
		writer.Write(channels);
		writer.Write(rate);
		// Byte rate: for 2 channels of 16 bits at 22050 Hz this is 22050 * 2 * 16 / 8 = 88200.
		writer.Write(rate * channels * bits / 8);
		// Block align: 2 * 16 / 8 = 4 bytes per stereo 16-bit frame.
		writer.Write((short)(channels * bits / 8));
		writer.Write(bits);
		writer.Write(new byte[fmtExtra]);
		writer.Write(chunk ?? new byte[0]);
		writer.Write(Encoding.ASCII.GetBytes("data"));
		writer.Write(samples.Length);
		writer.Write(samples);
		// The same extra chunk appears both before the data header and after the samples, so the
		// reader has to skip unknown chunks on both sides of the data.
		writer.Write(chunk ?? new byte[0]);
		writer.Flush();
		// Rewound so the reader starts at the four-byte tag.
		stream.Position = 0;
		return stream;
	}

	[Fact]
	public void SixteenBitStereoWaveParses()
	{
		// Twelve bytes make three stereo frames of four bytes each.
		byte[] samples = { 1, 0, 255, 255, 0, 128, 255, 127, 10, 20, 30, 40 };
		WaveData wave = WaveReader.ReadWave(MakeWave("RIFF", 2, 16, 22050, samples));

		Assert.Equal(WaveFormat.Stereo16, wave.Format);
		Assert.Equal(22050, wave.SampleRate);
		Assert.Equal(samples, wave.Data);
	}

	[Fact]
	public void ExtraFormatBytesAndOtherChunksAreSkipped()
	{
		// a format chunk of 18 bytes, a LIST chunk before and after the data
		byte[] samples = { 1, 2, 3, 4 };
		byte[] list = Encoding.ASCII.GetBytes("LIST\x04\0\0\0INFO");
		WaveData wave = WaveReader.ReadWave(MakeWave("RIFF", 1, 16, 8000, samples, 2, list));

		Assert.Equal(WaveFormat.Mono16, wave.Format);
		Assert.Equal(samples, wave.Data);
	}

	[Fact]
	public void NonRiffStreamIsRejected()
	{
		Assert.Throws<NotSupportedException>(() => WaveReader.ReadWave(MakeWave("RIFX", 1, 8, 8000, new byte[2])));
		Assert.Throws<ArgumentNullException>(() => WaveReader.ReadWave(null));
	}

	[Fact]
	public void UnsupportedLayoutsThrow()
	{
		Assert.Throws<NotSupportedException>(() => WaveData.GetFormat(3, 16));
		Assert.Throws<NotSupportedException>(() => WaveData.GetFormat(2, 24));
	}
}
