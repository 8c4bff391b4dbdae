/*
 * Checks the pixel painters on tiny canvases by reading single pixels back. Each test paints with
 * one painter, or samples FloatColor.SampleGradient, and compares the channels with hand-worked
 * values, allowing one step of rounding through Near.
 */
using System.Collections.Generic;
using Xunit;

// The procedural pictures: canvas, blending, gradients, fades and tone painters.
public class PixelCanvasTests
{
	/// <summary>
	/// Fully transparent black, expected from cropping an empty canvas and from sampling past the
	/// last gradient stop.
	/// </summary>
	static Rgba Clear = new Rgba((byte)0, (byte)0, (byte)0, (byte)0);

	static void Near(int expected, int actual)
	{
		// Allows one step of rounding either way, so an expected 128 passes for 127 to 129.
		Assert.InRange(actual, expected - 1, expected + 1);
	}

	[Fact]
	public void BlendOffLaysSourceOverDestination()
	{
		PixelCanvas canvas = new PixelCanvas(1u, 1u);
		canvas.SetPixel(0u, 0u, new Rgba((byte)0, (byte)0, (byte)255, (byte)255));
		new CanvasPainter(canvas).BlendPixel(0u, 0u, new Rgba((byte)255, (byte)0, (byte)0, (byte)128));

		// Half-opaque red over opaque blue gives red ≈ 255 × 128/255 = 128 and blue ≈ 255 ×
		// 127/255 = 127, and the alpha stays 255.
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

		// The alphas add, 64 + 64 = 128, and being equal they weigh red and blue evenly, about
		// 255/2 each.
		Rgba result = canvas.GetPixel(0u, 0u);
		Near(128, result.Alpha);
		Near(128, result.Red);
		Near(128, result.Blue);
	}

	[Fact]
	public void CroppingACanvasWithNoVisiblePixelLeavesOneClearPixel()
	{
		PixelCanvas cropped = new PixelCanvas(4u, 4u).Crop();

		// With nothing visible the crop keeps one clear pixel, yet still reports a CenterX of 2
		// for this 4-wide source.
		Assert.Equal(new uint[] { 1u, 1u }, new uint[] { cropped.Width, cropped.Height });
		Assert.Equal(Clear, cropped.GetPixel(0u, 0u));
		Assert.Equal(2f, cropped.CenterX);
		Assert.Equal(1u, new PixelCanvas(1u, 4u).Crop().Height);
	}

	[Fact]
	public void GradientStopsInterpolateAndAreClearOutside()
	{
		SortedList<float, FloatColor> stops = new SortedList<float, FloatColor>();
		stops.Add(0f, new FloatColor(1f, 0f, 0f, 1f));
		stops.Add(1f, new FloatColor(0f, 0f, 1f, 1f));

		Rgba middle = FloatColor.SampleGradient(stops, 0.5f);
		// Halfway between red and blue each channel is 255 × 0.5 ≈ 128, and 1.5 lies past the last
		// stop.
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

		// FadeTop(2) ramps alpha as 200 × row/2, giving 0, 100 and 200. FadeRight(2) does the same
		// from the last column, giving 0 at column 3 and 100 at column 2.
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
