using Xunit;

// The renderer's parts that need no device: the view rectangle and the sprite sheets.
public class RendererTests
{
	[Fact]
	public void ViewRectIsTwoHundredUnitsHighAroundTheCentre()
	{
		int changes = 0;
		ValueTween view = new ValueTween(() => changes++);
		view.SetUnits(1280f, 720f);
		Assert.Equal(1, changes);
		Assert.Equal(-100f, view.Top);
		Assert.Equal(100f, view.Bottom);
		Assert.Equal(200f, view.Height);
		Assert.Equal(200f * 1280f / 720f, view.Width, 3);
		Assert.Equal(-view.Width / 2f, view.Left, 3);
		Assert.Equal(0f, view.CenterX, 3);
		Assert.Equal(0f, view.CenterY, 3);
		Assert.True(view.Contains(view.Right, view.Bottom, 0f));
		Assert.False(view.Contains(view.Right + 1f, 0f, 0f));
	}

	[Fact]
	public void AtlasCellsAreCutFromTheSheetTexture()
	{
		if (ActivityLink.Instance.Activity == null)
		{
			ActivityLink.Instance.Activity = new Android.App.Activity();
		}
		LayoutEngine layout = new LayoutEngine(null);
		PixelCanvas cell = new PixelCanvas(62u, 62u, false);
		cell.Fill(new Rgba((byte)255, (byte)0, (byte)0, (byte)255));
		PixelCanvas atlas = new PixelCanvas(256u, 64u, 31f, 31f, false);
		atlas.BaseWidth = 62u;
		atlas.BaseHeight = 62u;
		cell.CopyRegion(0u, 0u, 62u, 62u, atlas, 65u, 1u);
		layout.VisitCell(3u, 1u, cell, 65u, 1u, 31f, 20f);
		Assert.Equal(0f, layout.GetTotal(3u, 1u));
		layout.VisitRow(3u, 0u, atlas, 1u, 1u, 31f, 31f, false, false);

		Assert.True(layout.IsVisited(3u));
		Assert.False(layout.IsVisited(2u));
		Assert.Equal(4u, layout.LayoutVersion);
		Assert.Equal(62f, layout.GetTotal(3u, 1u));
		Assert.Equal(62f, layout.GetSpriteHeight(3u, 1u));
		Assert.Equal(31f, layout.GetMaximum(3u, 1u));
		Assert.Equal(20f, layout.GetAverage(3u, 1u));
		Assert.Equal(new Rgb((byte)255, (byte)0, (byte)0), layout.GetSnapshot(3u, 1u));
		Assert.Equal(0f, layout.GetVariance(3u, 1u), 4);

		SlotGroup group = layout.GetSlotGroup(3u);
		Assert.Equal(2u, group.Count);
		Assert.Equal(64f, group[1u].OffsetX(group[0u]) * group[0u].ScaleX, 3);
		Assert.Equal(0f, group[1u].OffsetY(group[0u]) * group[0u].ScaleY, 3);
		Assert.Same(group[0u].Texture, group[1u].Texture);
		Assert.True(group[0u].Texture.IsLoaded);

		layout.Unload(3u);
		Assert.False(layout.IsVisited(3u));
		Assert.Equal(0f, layout.GetTotal(3u, 1u));
		layout.Dispose();
	}

	[Fact]
	public void FontsWithoutMetricsHaveSizeZero()
	{
		LayoutEngine layout = new LayoutEngine(null);
		Assert.Equal(0u, layout.GetFontMetrics(7u).BaseSize);
		layout.SetFontMetrics(7u, new FontMetrics(16u, 1.2f, 0.8f, new System.Collections.Generic.List<KerningPair>(), 2u));
		Assert.Equal(16u, layout.GetFontMetrics(7u).BaseSize);
		Assert.Equal(16u, layout.GetSlotGroup(7u).Points);
		Assert.True(layout.IsVisited(7u));
	}
}
