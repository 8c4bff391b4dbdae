using System.Collections.Generic;
using Xunit;

// The procedural pictures: canvas, blending, gradients, fades and tone painters.
public class PixelCanvasTests
{
	static Rgba Clear = new Rgba((byte)0, (byte)0, (byte)0, (byte)0);

	static void Near(int expected, int actual)
	{
		Assert.InRange(actual, expected - 1, expected + 1);
	}

	[Fact]
	public void PowerOfTwoCanvasPadsButKeepsBaseSize()
	{
		PixelCanvas canvas = new PixelCanvas(5u, 3u, true);
		Assert.Equal(new uint[] { 8u, 4u, 5u, 3u }, new uint[] { canvas.Width, canvas.Height, canvas.BaseWidth, canvas.BaseHeight });
		Assert.Equal(2.5f, canvas.CenterX);
		Assert.Equal(8u * 4u * 4u, (uint)canvas.GetBytes().Length);
	}

	[Fact]
	public void EmptySizesAndNullCanvasAreRejected()
	{
		Assert.Throws<EngineException>(() => new PixelCanvas(0u, 4u));
		Assert.Throws<EngineException>(() => new PixelCanvas(4u, 0u));
		Assert.Throws<EngineException>(() => new CanvasPainter(null));
	}

	[Fact]
	public void PixelsOutsideTheCanvasReadTransparentAndAreIgnored()
	{
		PixelCanvas canvas = new PixelCanvas(2u, 2u);
		canvas.SetPixel(5u, 0u, new Rgba((byte)1, (byte)2, (byte)3, (byte)4));
		Assert.Equal(Clear, canvas.GetPixel(5u, 0u));
		canvas.Fill(new Rgba((byte)9, (byte)8, (byte)7, (byte)6));
		Assert.Equal(new Rgba((byte)9, (byte)8, (byte)7, (byte)6), canvas.GetPixel(1u, 1u));
		canvas.Clear();
		Assert.Equal(Clear, canvas.GetPixel(1u, 1u));
	}

	[Fact]
	public void CropTrimsToVisiblePixelsAndKeepsTheAnchor()
	{
		PixelCanvas canvas = new PixelCanvas(8u, 8u, 4f, 4f);
		canvas.SetPixel(2u, 1u, new Rgba((byte)255, (byte)0, (byte)0, (byte)255));
		canvas.SetPixel(4u, 3u, new Rgba((byte)0, (byte)255, (byte)0, (byte)255));

		PixelCanvas cropped = canvas.Crop();

		Assert.Equal(new uint[] { 3u, 3u }, new uint[] { cropped.Width, cropped.Height });
		Assert.Equal(new float[] { 2f, 3f }, new float[] { cropped.CenterX, cropped.CenterY });
		Assert.Equal(255, cropped.GetPixel(0u, 0u).Red);
		Assert.Equal(255, cropped.GetPixel(2u, 2u).Green);
		Assert.Equal(0, cropped.GetPixel(1u, 1u).Alpha);
	}

	[Fact]
	public void FlipVerticalMirrorsRowsAndAnchor()
	{
		PixelCanvas canvas = new PixelCanvas(2u, 3u, 1f, 1f);
		canvas.SetPixel(1u, 0u, new Rgba((byte)10, (byte)20, (byte)30, (byte)255));
		canvas.FlipVertical();
		Assert.Equal(10, canvas.GetPixel(1u, 2u).Red);
		Assert.Equal(0, canvas.GetPixel(1u, 0u).Alpha);
		Assert.Equal(2f, canvas.CenterY);
	}

	[Fact]
	public void BlendOffLaysSourceOverDestination()
	{
		PixelCanvas canvas = new PixelCanvas(1u, 1u);
		canvas.SetPixel(0u, 0u, new Rgba((byte)0, (byte)0, (byte)255, (byte)255));
		new CanvasPainter(canvas).BlendPixel(0u, 0u, new Rgba((byte)255, (byte)0, (byte)0, (byte)128));

		Rgba result = canvas.GetPixel(0u, 0u);
		Near(128, result.Red);
		Near(127, result.Blue);
		Assert.Equal(255, result.Alpha);
	}

	[Fact]
	public void BlendOnAddsTheAlphas()
	{
		PixelCanvas canvas = new PixelCanvas(1u, 1u);
		canvas.SetPixel(0u, 0u, new Rgba((byte)0, (byte)0, (byte)255, (byte)64));
		CanvasPainter painter = new CanvasPainter(canvas) { BlendMode = Toggle.On };
		painter.BlendPixel(0u, 0u, new Rgba((byte)255, (byte)0, (byte)0, (byte)64));

		Rgba result = canvas.GetPixel(0u, 0u);
		Near(128, result.Alpha);
		Near(128, result.Red);
		Near(128, result.Blue);
	}

	[Fact]
	public void CompositeBlendsOnlyTheBaseArea()
	{
		PixelCanvas source = new PixelCanvas(3u, 1u, true);
		source.Fill(new Rgba((byte)255, (byte)255, (byte)255, (byte)255));
		PixelCanvas target = new PixelCanvas(4u, 1u);
		source.Composite(target, 0u, 0u, Toggle.Off);
		Assert.Equal(255, target.GetPixel(2u, 0u).Alpha);
		Assert.Equal(0, target.GetPixel(3u, 0u).Alpha);
	}

	[Fact]
	public void AverageColorWeighsByAlphaAndSkipsClearPixels()
	{
		PixelCanvas canvas = new PixelCanvas(3u, 1u);
		canvas.SetPixel(0u, 0u, new Rgba((byte)255, (byte)0, (byte)0, (byte)255));
		canvas.SetPixel(1u, 0u, new Rgba((byte)0, (byte)0, (byte)255, (byte)85));
		canvas.SetPixel(2u, 0u, new Rgba((byte)0, (byte)255, (byte)0, (byte)0));
		Rgb average = canvas.AverageColor();
		Near(191, average.Red);
		Assert.Equal(0, average.Green);
		Near(63, average.Blue);
	}

	[Fact]
	public void UnpremultiplyDividesChannelsByAlpha()
	{
		PixelCanvas canvas = new PixelCanvas(1u, 1u);
		canvas.SetPixel(0u, 0u, new Rgba((byte)64, (byte)0, (byte)128, (byte)128));
		canvas.Unpremultiply();
		Assert.Equal(new byte[] { 127, 0, 255, 128 }, canvas.GetBytes());
	}

	[Fact]
	public void GradientStopsInterpolateAndAreClearOutside()
	{
		SortedList<float, FloatColor> stops = new SortedList<float, FloatColor>();
		stops.Add(0f, new FloatColor(1f, 0f, 0f, 1f));
		stops.Add(1f, new FloatColor(0f, 0f, 1f, 1f));

		Rgba middle = FloatColor.SampleGradient(stops, 0.5f);
		Near(128, middle.Red);
		Near(128, middle.Blue);
		Assert.Equal(255, FloatColor.SampleGradient(stops, 0f).Red);
		Assert.Equal(Clear, FloatColor.SampleGradient(stops, 1.5f));
	}

	[Fact]
	public void RadialGradientRunsFromCentreAndLeavesCornersAlone()
	{
		PixelCanvas canvas = new PixelCanvas(10u, 10u);
		new GradientPainter(canvas).FillRadialGradient(new FloatColor(1f, 1f, 1f, 1f), new FloatColor(1f, 1f, 1f, 0f), 1f);

		Assert.True(canvas.GetPixel(5u, 5u).Alpha > 200);
		Assert.True(canvas.GetPixel(9u, 5u).Alpha < 40);
		Assert.Equal(0, canvas.GetPixel(0u, 0u).Alpha);
	}

	[Fact]
	public void FadesClearTheEdgeRowsAndColumns()
	{
		PixelCanvas canvas = new PixelCanvas(4u, 4u);
		canvas.Fill(new Rgba((byte)255, (byte)255, (byte)255, (byte)200));
		GradientPainter painter = new GradientPainter(canvas);
		painter.FadeTop(2u);
		painter.FadeRight(2u);

		Assert.Equal(new byte[] { 0, 100, 200 }, new byte[] { canvas.GetPixel(0u, 0u).Alpha, canvas.GetPixel(0u, 1u).Alpha, canvas.GetPixel(0u, 2u).Alpha });
		Assert.Equal(new byte[] { 0, 100 }, new byte[] { canvas.GetPixel(3u, 2u).Alpha, canvas.GetPixel(2u, 2u).Alpha });
	}

	[Fact]
	public void ToneBandIsBrightestInTheMiddleColumn()
	{
		PixelCanvas canvas = new PixelCanvas(16u, 16u);
		new TonePainter(canvas).PaintBand(new Rgb((byte)255, (byte)255, (byte)255), new Rgb((byte)0, (byte)0, (byte)0));

		Rgba middle = canvas.GetPixel(8u, 8u);
		Rgba edge = canvas.GetPixel(0u, 8u);
		Assert.True(middle.Red > edge.Red);
		Assert.Equal(0, canvas.GetPixel(4u, 0u).Alpha);
	}
}
