// A mesh point; a bare point draws nothing, Vertex draws a dot.
internal class FloatCommandBase
{
    public float X { get; set; }
    public float Y { get; set; }
    public float Z { get; set; }

    public FloatCommandBase(float x, float y, float z)
    {
        X = x;
        Y = y;
        Z = z;
    }

    // Polar form: angle in degrees, radius.
    public FloatCommandBase(float angle, float radius)
    {
        // Angle 0 points up: angle 90 with radius 10 gives (10, 0), and angle 0 gives (0, -10).
        X = Geometry.PolarX(angle, radius);
        Y = Geometry.PolarY(angle, radius);
        Z = 0f;
    }

    public Vector Translated(Vector offset)
    {
        // Z is dropped.
        return new Vector(X + offset.X, Y + offset.Y);
    }

    public virtual void DrawAt(IMeshWriter writer, float x, float y, float alpha)
    {
    }
}
