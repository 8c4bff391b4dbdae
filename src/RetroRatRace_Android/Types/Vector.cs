/*
 * Mutable 2D float struct using the game's polar convention (angle 0 up, clockwise). The instance
 * Add, Subtract and Scale change the vector and return a copy of the result, while the static Add,
 * Subtract and Scaled leave their arguments alone and return a new value. Being a struct, calling
 * a mutating method on a copy, such as a value read from a property, changes only that copy.
 */
using System;

internal struct Vector
{
    public float X;
    public float Y;

    public Vector(float x, float y)
    {
        X = x;
        Y = y;
    }

    /// <summary>
    /// Point reached by going length along angle from (x, y).
    /// </summary>
    public Vector(float x, float y, float angle, float length)
    {
        X = x + Geometry.PolarX(angle, length);
        Y = y + Geometry.PolarY(angle, length);
    }

    public Vector(Vector other)
    {
        X = other.X;
        Y = other.Y;
    }

    public float Length
    {
        get { return Geometry.Distance(X, Y); }
    }

    public float Angle
    {
        get { return Geometry.Angle(X, Y); }
    }

    public void Set(float x, float y)
    {
        X = x;
        Y = y;
    }

    public void SetPolar(float angle, float length)
    {
        X = Geometry.PolarX(angle, length);
        Y = Geometry.PolarY(angle, length);
    }

    public void CopyFrom(Vector other)
    {
        X = other.X;
        Y = other.Y;
    }

    public void Offset(float x, float y)
    {
        X += x;
        Y += y;
    }

    public Vector Add(Vector other)
    {
        X += other.X;
        Y += other.Y;
        return this;
    }

    public Vector Subtract(Vector other)
    {
        X -= other.X;
        Y -= other.Y;
        return this;
    }

    public Vector Scale(float factor)
    {
        X *= factor;
        Y *= factor;
        return this;
    }

    // Shortens the vector by the given fraction of its length.
    public void Decay(float fraction)
    {
        // A fraction of 0.25 keeps 75% of the length; a fraction of 1 or more gives the zero
        // vector rather than reversing it.
        Scale(Math.Max(0f, 1f - fraction));
    }

    public void Rotate(float angle)
    {
        double radians = angle * Math.PI / 180.0;
        float cos = (float)Math.Cos(radians);
        float sin = (float)Math.Sin(radians);
        // New X is held in a temporary because Y still needs the old X; the turn is clockwise on
        // the y-down screen, as in Pose.Rotate.
        float x = X * cos - Y * sin;
        Y = X * sin + Y * cos;
        X = x;
    }

    public static Vector Add(Vector first, Vector second)
    {
        return new Vector(first.X + second.X, first.Y + second.Y);
    }

    public static Vector Subtract(Vector first, Vector second)
    {
        return new Vector(first.X - second.X, first.Y - second.Y);
    }

    public static Vector Scaled(Vector vector, float factor)
    {
        return new Vector(vector.X * factor, vector.Y * factor);
    }

    public static bool operator ==(Vector first, Vector second)
    {
        // Exact float comparison with no tolerance.
        return first.X == second.X && first.Y == second.Y;
    }

    public static bool operator !=(Vector first, Vector second)
    {
        return !(first == second);
    }

    public override bool Equals(object obj)
    {
        return obj is Vector && this == (Vector)obj;
    }

    public override int GetHashCode()
    {
        return X.GetHashCode() * 31 + Y.GetHashCode();
    }
}
