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
		writer.WriteTexCoord(ShapeId, x0, y0, x1, y1, Weight, new Rgba(alpha));
	}
}

internal class Vertex : FloatCommandBase
{
	public uint ColorId;
	public float Opacity;

	public Vertex(float x, float y, float z, uint colorId, float opacity) : base(x, y, z)
	{
		ColorId = colorId;
		Opacity = opacity;
	}

	public Vertex(float x, float y, uint colorId, float opacity) : base(x, y)
	{
		ColorId = colorId;
		Opacity = opacity;
	}

	public override void DrawAt(IMeshWriter writer, float x, float y, float alpha)
	{
		writer.WriteNormal(ColorId, x, y, Opacity, new Rgba(alpha));
	}
}

internal class ColoredLink : Edge
{
	public Rgba ExtraTransform;

	public ColoredLink(uint first, uint second, uint shapeId, float weight, Rgba extraTransform) : base(first, second, shapeId, weight)
	{
		ExtraTransform = extraTransform;
	}

	public override void Draw(IMeshWriter writer, float x0, float y0, float x1, float y1, float alpha)
	{
		writer.WriteTexCoord(ShapeId, x0, y0, x1, y1, Weight, ExtraTransform.ScaleAlpha(alpha));
	}
}

internal class TransformedVertex : Vertex
{
	public Rgba Transform;

	public TransformedVertex(float x, float y, float z, uint colorId, float opacity, Rgba transform) : base(x, y, z, colorId, opacity)
	{
		Transform = transform;
	}

	public TransformedVertex(float x, float y, uint colorId, float opacity, Rgba transform) : base(x, y, colorId, opacity)
	{
		Transform = transform;
	}

	public override void DrawAt(IMeshWriter writer, float x, float y, float alpha)
	{
		writer.WriteNormal(ColorId, x, y, Opacity, Transform.ScaleAlpha(alpha));
	}
}
