/*
 * Sprite data makes a round trip through an in-memory stream: canvases with a few set pixels go
 * through SpriteFileWriter, the stream is rewound, and SpriteFileReader must give back the same
 * header, kerning pairs, frame offsets, sizes, centers and pixels. Writer output is also damaged
 * at either end to check that the reader throws. AtlasPacker's size search and placement, and
 * FontMetrics' kerning lookup, are checked on small inputs.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

// Sprite files written by SpriteFileWriter read back through SpriteFileReader; atlas packing; font kerning.
public class SpriteFileTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so this runs before every test; it sets an
	/// Activity only when ActivityLink has none.
	/// </summary>
	public SpriteFileTests()
	{
		if (ActivityLink.Instance.Activity == null) ActivityLink.Instance.Activity = new Android.App.Activity();
	}

	/// <summary>
	/// Sets three pixels with alphas 255, 128 and 1, the last at the far corner (3,2 for a 4×3
	/// frame). The pixel loop then covers opaque, partial and nearly clear values and the final
	/// index.
	/// </summary>
	static PixelCanvas Frame(uint width, uint height, float centerX, float centerY)
	{
		PixelCanvas canvas = new PixelCanvas(width, height, centerX, centerY);
		canvas.SetPixel(1u, 0u, new Rgba((byte)10, (byte)20, (byte)30, (byte)255));
		canvas.SetPixel(2u, 0u, new Rgba((byte)40, (byte)50, (byte)60, (byte)128));
		canvas.SetPixel(width - 1u, height - 1u, new Rgba((byte)70, (byte)80, (byte)90, (byte)1));
		return canvas;
	}

	[Fact]
	public void WrittenFileReadsBackWithFramesPixelsAndFontBlock()
	{
		List<KerningPair> pairs = new List<KerningPair>();
		pairs.Add(new KerningPair('A', 'V', -1.5f));
		pairs.Add(new KerningPair('T', 'o', -0.75f));
		PixelCanvas first = Frame(4u, 3u, 2f, 1.5f);
		PixelCanvas second = Frame(5u, 2u, 0f, 0f);

		MemoryStream stream = new MemoryStream();
		// The asserts below fix the argument order: frame count 2, animated, width 64, height 32,
		// font size 16, ascent 1.25, descent 0.75, the kerning pairs, then tightening 3.
		SpriteFileWriter writer = new SpriteFileWriter(stream, 2u, true, 64u, 32u, 16u, 1.25f, 0.75f, pairs, 3u);
		writer.Write(first);
		writer.WriteFrame(second, 7u, 9u);
		// Rewinds so the reader starts at the header rather than at the end of what was written.
		stream.Position = 0;

		SpriteFileReader reader = new SpriteFileReader(stream);
		Assert.True(reader.IsAnimated);
		Assert.True(reader.HasFontData);
		Assert.Equal(new uint[] { 2u, 64u, 32u, 16u, 3u }, new uint[] { reader.FrameCount, reader.Width, reader.Height, reader.FontSize, reader.Tightening });
		Assert.Equal(new float[] { 1.25f, 0.75f }, new float[] { reader.Ascent, reader.Descent });
		Assert.Equal(2, reader.Glyphs.Count);
		Assert.Equal(new object[] { 'T', 'o', -0.75f }, new object[] { reader.Glyphs[1].Left, reader.Glyphs[1].Right, reader.Glyphs[1].Spacing });

		PixelCanvas[] written = { first, second };
		// Offset pairs, flattened per frame: frame 0, written by Write, reads back (0,0); frame 1
		// reads back the (7,9) given to WriteFrame.
		uint[] offsets = { 0u, 0u, 7u, 9u };
		for (int index = 0; index < 2; index++)
		{
			uint offsetX, offsetY;
			PixelCanvas frame = reader.ReadFrame(out offsetX, out offsetY);
			PixelCanvas expected = written[index];
			Assert.Equal(new uint[] { offsets[index * 2], offsets[index * 2 + 1] }, new uint[] { offsetX, offsetY });
			Assert.Equal(new uint[] { expected.Width, expected.Height }, new uint[] { frame.BaseWidth, frame.BaseHeight });
			Assert.Equal(new float[] { expected.CenterX, expected.CenterY }, new float[] { frame.CenterX, frame.CenterY });
			for (uint y = 0; y < expected.Height; y++)
			{
				for (uint x = 0; x < expected.Width; x++)
				{
					Assert.Equal(expected.GetPixel(x, y), frame.GetPixel(x, y));
				}
			}
		}
	}

	[Fact]
	public void PlainFileHasNoFontBlock()
	{
		MemoryStream stream = new MemoryStream();
		new SpriteFileWriter(stream, 1u, false, 8u, 8u).Write(new PixelCanvas(2u, 2u));
		stream.Position = 0;
		SpriteFileReader reader = new SpriteFileReader(stream);
		Assert.False(reader.IsAnimated);
		Assert.False(reader.HasFontData);
		uint offsetX, offsetY;
		Assert.Equal(0, reader.ReadFrame(out offsetX, out offsetY).GetPixel(1u, 1u).Alpha);
	}

	[Fact]
	public void DamagedMarkersAreRejected()
	{
		MemoryStream stream = new MemoryStream();
		// A writer with zero frames still leaves bytes in the stream, so construction alone gives
		// a file whose first and last bytes can be damaged.
		new SpriteFileWriter(stream, 0u, false, 1u, 1u);
		byte[] bytes = stream.ToArray();

		byte[] badStart = (byte[])bytes.Clone();
		badStart[0] = (byte)'X';
		Assert.Throws<EngineException>(() => new SpriteFileReader(new MemoryStream(badStart)));

		byte[] badEnd = (byte[])bytes.Clone();
		badEnd[bytes.Length - 1] = (byte)'X';
		Assert.Throws<EngineException>(() => new SpriteFileReader(new MemoryStream(badEnd)));
	}

	[Fact]
	public void AtlasPackerFindsTheSmallestPowerOfTwoTexture()
	{
		AtlasPacker packer = new AtlasPacker();
		packer.AddItem(30u, 20u);
		packer.AddItem(30u, 10u);
		packer.AddItem(60u, 10u);

		uint width, height;
		Assert.True(packer.FindBestSize(out width, out height));
		Assert.Equal(64u * 64u, width * height);

		List<AtlasPacker.PackPosition> positions = packer.Pack(64u, 64u);
		// With a one-pixel margin, the 30×20 item sits at (1,1) and the 30×10 item goes right of
		// it at x = 1+30+1 = 32. The 60×10 item does not fit in what is left of that row, so it
		// goes below the first item at y = 1+20+1 = 22. A texture 16 high or 32 wide leaves items
		// out, so Pack returns null.
		Assert.Equal(new uint[] { 1u, 1u, 32u, 1u, 1u, 22u }, new uint[] { positions[0].X, positions[0].Y, positions[1].X, positions[1].Y, positions[2].X, positions[2].Y });
		Assert.Null(packer.Pack(64u, 16u));
		Assert.Null(packer.Pack(32u, 1024u));
	}

	[Fact]
	public void AtlasPackerFailsWhenNothingFits()
	{
		AtlasPacker packer = new AtlasPacker();
		packer.AddItem(2000u, 4u);
		uint width, height;
		Assert.False(packer.FindBestSize(out width, out height));
		Assert.Equal(0u, width);
	}

	[Fact]
	public void FontMetricsKernsPairsButSkipsSymbolPairs()
	{
		List<KerningPair> pairs = new List<KerningPair>();
		pairs.Add(new KerningPair('A', 'V', -2f));
		pairs.Add(new KerningPair('1', '2', -1f));
		FontMetrics metrics = new FontMetrics(24u, 1.2f, 0.9f, pairs, 2u);

		Assert.Equal(-2f, metrics.GetKerning('A', 'V'));
		Assert.Equal(0f, metrics.GetKerning('V', 'A'));
		// The pair '1','2' is in the list yet gives 0, and the lookup keeps order: 'V','A' does
		// not match 'A','V'.
		Assert.Equal(0f, metrics.GetKerning('1', '2'));
	}
}
