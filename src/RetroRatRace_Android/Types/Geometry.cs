/*
 * Scalar helpers for angles and distances shared by Vector, Particle and the collision code;
 * PolarX/PolarY and Angle are inverses of each other in this zero-up, clockwise convention.
 */
using System;

// Angles are in degrees, clockwise on the y-down screen: 0 points up (-Y), 90 points right (+X).
internal static class Geometry
{
    public static float PolarX(float angle, float length)
    {
        return length * (float)Math.Sin(angle * Math.PI / 180.0);
    }

    public static float PolarY(float angle, float length)
    {
        return -length * (float)Math.Cos(angle * Math.PI / 180.0);
    }

    public static float Angle(float dx, float dy)
    {
        if (dx == 0f && dy == 0f)
        {
            return 0f;
        }
        // Atan2(dx, -dy) measures from up, clockwise: (1,0) gives 90, (0,1) gives 180, (-1,0)
        // gives -90, shifted to 270.
        float angle = (float)(Math.Atan2(dx, -dy) * 180.0 / Math.PI);
        return angle < 0f ? angle + 360f : angle;
    }

    public static float Distance(float dx, float dy)
    {
        return (float)Math.Sqrt(dx * dx + dy * dy);
    }

    /// <summary>
    /// Moves by step towards target without overshooting; e.g. (5, 2, 6) gives 6.
    /// </summary>
    public static float Approach(float current, float step, float target)
    {
        if (current < target)
        {
            return Math.Min(current + step, target);
        }
        return Math.Max(current - step, target);
    }

    public static float Settle(float current, float step)
    {
        return Approach(current, step, 0f);
    }

    // Signed shortest turn from one angle to another, in (-180, 180].
    public static float AngleDelta(float from, float to)
    {
        // % keeps the dividend's sign, so one shift brings the result into range; e.g. from 350 to
        // 10: -340 becomes 20.
        float delta = (to - from) % 360f;
        if (delta > 180f)
        {
            delta -= 360f;
        }
        else if (delta <= -180f)
        {
            delta += 360f;
        }
        return delta;
    }
}
