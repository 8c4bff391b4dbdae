using System;
using System.IO;

using Android.Media;

using AAssets = global::Android.Content.Res.AssetManager;
using ACopy = global::Android.Content.Res.AssetFileDescriptor;

internal class WaveReader
{
	// WAVE constants.
	public	const	string	WavExtension		= "wav";
	public	const	string	SwvExtension		= "swv";

	// Load a Wav file.
	public static WaveData ReadWave (System.IO.Stream keStream)
	{
		int tgChannels;
		int tgBitsPerSample;
		int tgSampleRate;

		byte [] koBytes;

		koBytes = ReadWaveData (keStream, out tgChannels, out tgBitsPerSample, out tgSampleRate);

		return (new WaveData (WaveData.GetFormat (tgChannels, tgBitsPerSample), tgSampleRate, koBytes));
	}

	// Read Wav file data.
	public static byte [] ReadWaveData (System.IO.Stream keStream, out int tgChannels, out int tgBitsPerSample, out int tgSampleRate)
	{
		if (keStream == null)
			throw (new ArgumentNullException ("Stream"));

		// Disposing the BinaryReader also closes the stream that was passed in.
		using (BinaryReader keReader = new BinaryReader (keStream)) {
			// =================================== RIFF ====================================
			// Magic 4
			string RID = new string (keReader.ReadChars (4));

			if (RID != "RIFF") {
				throw new NotSupportedException ("Specified stream is not a wave file.");
			}

			// File Size
			Int32 tgFileLength = keReader.ReadInt32 ();

			// WAVE 4
			string WID = new string (keReader.ReadChars (4));

			// Type
			if (WID != "WAVE") {
				throw new NotSupportedException ("Specified stream is not a wave file.");
			}

			// ==================================== fmt ====================================

			string fmtstr = new string (keReader.ReadChars (4));

			if (fmtstr != "fmt ") {
				throw new NotSupportedException ("Specified wave file is not supported.");
			}

			// Bytes of format chunk
			Int32 tgFmtSize = keReader.ReadInt32 ();

			// PCM data type 2
			Int16 tgFmt = keReader.ReadInt16 ();

			// Mono/Stereo 2
			Int16 tgChannel = keReader.ReadInt16 ();

			// Sampling rate 4
			Int32 tgRate = keReader.ReadInt32 ();

			// Data size / sec 4
			Int32 tgDSpeed = keReader.ReadInt32 ();

			// Byte / Sampling 2
			Int16 tgDSample = keReader.ReadInt16 ();

			// Bits / Sample 2
			Int16 tgBitPsample = keReader.ReadInt16 ();

			// Skip format bytes past the PCM fields
			keReader.ReadBytes (tgFmtSize - 16);

			// ==================================== data ===================================

			string datastr = new string (keReader.ReadChars (4));

			// Skip chunks before the data (LIST, fact), padded to even size
			while (datastr != "data" && datastr.Length == 4) {
				// Chunk sizes are rounded up to even, so a size of 5 skips 6 bytes.
				keReader.ReadBytes ((keReader.ReadInt32 () + 1) & ~1);
				datastr = new string (keReader.ReadChars (4));
			}

			if (datastr != "data") {
				throw new NotSupportedException ("Specified wave file is not supported.");
			}

			Int32 tgDsize = keReader.ReadInt32 ();

			// Return data.
			tgChannels = tgChannel;

			tgBitsPerSample = tgBitPsample;

			tgSampleRate = tgRate;

			// ReadBytes returns fewer bytes than tgDsize if the stream ends early.
			return (keReader.ReadBytes (tgDsize));
		}
	}

	public WaveReader ()
	{}
}
