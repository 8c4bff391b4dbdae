/// <summary>
/// Four draw commands pass their drawing to an IMeshWriter. Edge and ColoredLink write a line
/// between two endpoints, and Vertex and TransformedVertex write a dot at a point. The caller
/// passes the coordinates and an alpha; the plain classes build their color from that alpha alone,
/// while the subclasses pass their stored Color through ScaleAlpha with it.
/// </summary>
internal class Edge : CommandBase
{
	public uint ShapeId;
	public float Weight;

	public Edge(uint first, uint second, uint shapeId, float weight) : base(first, second)
	{
		ShapeId = shapeId;
		Weight = weight;
	}

	public override void Draw(IMeshWriter writer, float x0, float y0, float x1, float y1, float alpha)
	{
		writer.WriteLine(ShapeId, x0, y0, x1, y1, Weight, new Rgba(alpha));
	}
}

internal class Vertex : FloatCommandBase
{
	public uint ColorId;
	public float Size;

	public Vertex(float x, float y, float z, uint colorId, float size) : base(x, y, z)
	{
		ColorId = colorId;
		Size = size;
	}

	/// <summary>
	/// This overload calls the two-coordinate base constructor, but ColorId and Size are stored
	/// exactly as in the three-coordinate form.
	/// </summary>
	public Vertex(float x, float y, uint colorId, float size) : base(x, y)
	{
		ColorId = colorId;
		Size = size;
	}

	public override void DrawAt(IMeshWriter writer, float x, float y, float alpha)
	{
		writer.WriteDot(ColorId, x, y, Size, new Rgba(alpha));
	}
}

internal class ColoredLink : Edge
{
	public Rgba Color;

	public ColoredLink(uint first, uint second, uint shapeId, float weight, Rgba color) : base(first, second, shapeId, weight)
	{
		Color = color;
	}

	public override void Draw(IMeshWriter writer, float x0, float y0, float x1, float y1, float alpha)
	{
		// This writes the same line as Edge, but the color comes from the stored Color passed
		// through ScaleAlpha rather than from alpha alone.
		writer.WriteLine(ShapeId, x0, y0, x1, y1, Weight, Color.ScaleAlpha(alpha));
	}
}

internal class TransformedVertex : Vertex
{
	public Rgba Color;

	public TransformedVertex(float x, float y, float z, uint colorId, float size, Rgba color) : base(x, y, z, colorId, size)
	{
		Color = color;
	}

	public TransformedVertex(float x, float y, uint colorId, float size, Rgba color) : base(x, y, colorId, size)
	{
		Color = color;
	}

	public override void DrawAt(IMeshWriter writer, float x, float y, float alpha)
	{
		// This writes the same dot as Vertex, using the stored Color passed through ScaleAlpha
		// with the caller's alpha.
		writer.WriteDot(ColorId, x, y, Size, Color.ScaleAlpha(alpha));
	}
}
