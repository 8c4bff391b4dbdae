/*
 * Static 2D hit tests and responses on Vector: closest point and circle tests, a rectangle-segment
 * clip, a segment crossing test built on cross-product signs, and the bounce math used when
 * something meets a wall. Callers such as Beam and Particle pass segment end points and get
 * booleans or contact points back; nothing is stored between calls.
 */
using System;

internal static class Collision
{
    public static float Distance(Vector first, Vector second)
    {
        return Geometry.Distance(first.X - second.X, first.Y - second.Y);
    }

    public static Vector ClosestPoint(Vector point, Vector start, Vector end)
    {
        float dx = end.X - start.X;
        float dy = end.Y - start.Y;
        float lengthSquared = dx * dx + dy * dy;
        if (lengthSquared == 0f)
        {
            return start;
        }
        // t is the projection of point onto the segment as a fraction of its length, clamped to
        // the ends; e.g. start (0,0), end (10,0), point (15,3) gives t 1.5, clamped to 1, so the
        // result is (10,0).
        float t = ((point.X - start.X) * dx + (point.Y - start.Y) * dy) / lengthSquared;
        t = Math.Max(0f, Math.Min(1f, t));
        return new Vector(start.X + dx * t, start.Y + dy * t);
    }

    public static bool CircleSegment(Vector center, float radius, Vector start, Vector end, out Vector contact)
    {
        contact = ClosestPoint(center, start, end);
        return Distance(center, contact) <= radius;
    }

    public static bool CircleRect(Vector center, float radius, Vector position, Vector size)
    {
        // Clamping the centre into the rectangle gives its nearest point; a centre inside the
        // rectangle has distance 0 and always hits.
        float nearestX = Math.Max(position.X, Math.Min(center.X, position.X + size.X));
        float nearestY = Math.Max(position.Y, Math.Min(center.Y, position.Y + size.Y));
        return Geometry.Distance(center.X - nearestX, center.Y - nearestY) <= radius;
    }

    // Does the segment start-end touch the rectangle at position with size (edges included)?
    public static bool RectSegment(Vector position, Vector size, Vector start, Vector end)
    {
        // Liang-Barsky clipping: each of the four edges narrows the parameter range [t0, t1] along
        // the segment, and once the range is empty no part of the segment lies inside.
        float t0 = 0f;
        float t1 = 1f;
        float dx = end.X - start.X;
        float dy = end.Y - start.Y;
        float[] p = { -dx, dx, -dy, dy };
        float[] q = { start.X - position.X, position.X + size.X - start.X, start.Y - position.Y, position.Y + size.Y - start.Y };
        for (int i = 0; i < 4; i++)
        {
            // Segment parallel to this pair of edges: it is wholly outside when the start lies
            // beyond the edge (q negative), otherwise this edge sets no limit.
            if (p[i] == 0f)
            {
                if (q[i] < 0f)
                {
                    return false;
                }
                continue;
            }
            float t = q[i] / p[i];
            if (p[i] < 0f)
            {
                t0 = Math.Max(t0, t);
            }
            else
            {
                t1 = Math.Min(t1, t);
            }
            if (t0 > t1)
            {
                return false;
            }
        }
        return true;
    }

    public static bool SegmentsIntersect(Vector firstStart, Vector firstEnd, Vector secondStart, Vector secondEnd)
    {
        float d1 = Cross(secondStart, secondEnd, firstStart);
        float d2 = Cross(secondStart, secondEnd, firstEnd);
        float d3 = Cross(firstStart, firstEnd, secondStart);
        float d4 = Cross(firstStart, firstEnd, secondEnd);
        // Proper crossing: each segment's ends lie strictly on opposite sides of the other
        // segment's line.
        if (((d1 > 0f && d2 < 0f) || (d1 < 0f && d2 > 0f)) && ((d3 > 0f && d4 < 0f) || (d3 < 0f && d4 > 0f)))
        {
            return true;
        }
        // Touching and collinear cases: a zero cross product puts the point on the other line, and
        // the bounding-box check confirms it lies within that segment.
        return (d1 == 0f && OnSegment(secondStart, secondEnd, firstStart))
            || (d2 == 0f && OnSegment(secondStart, secondEnd, firstEnd))
            || (d3 == 0f && OnSegment(firstStart, firstEnd, secondStart))
            || (d4 == 0f && OnSegment(firstStart, firstEnd, secondEnd));
    }

    // Bounces a velocity off the wall point contact, seen from position. Returns the bounced velocity;
    // slide is the velocity left after the part going into the wall is taken away.
    public static Vector Reflect(Vector position, Vector contact, Vector velocity, out Vector slide)
    {
        // Normal points from the wall contact towards the object; if the two coincide, the
        // reversed velocity is used as the normal instead.
        Vector normal = Vector.Subtract(position, contact);
        float length = normal.Length;
        if (length == 0f)
        {
            normal = Vector.Scaled(velocity, -1f);
            length = normal.Length;
        }
        if (length == 0f)
        {
            slide = velocity;
            return velocity;
        }
        normal.Scale(1f / length);
        float into = velocity.X * normal.X + velocity.Y * normal.Y;
        if (into >= 0f)
        {
            slide = velocity;
            return velocity;
        }
        slide = Vector.Subtract(velocity, Vector.Scaled(normal, into));
        // Mirrors the velocity about the wall; e.g. normal (0,-1), velocity (3,4): into is -4,
        // slide is (3,0) and the bounce is (3,-4).
        return Vector.Subtract(velocity, Vector.Scaled(normal, 2f * into));
    }

    // Normal of the line start-end pointing to the side of point.
    public static Vector NormalTowards(Vector start, Vector end, Vector point)
    {
        Vector normal = new Vector(start.Y - end.Y, end.X - start.X);
        float length = normal.Length;
        if (length == 0f)
        {
            return new Vector(0f, 0f);
        }
        normal.Scale(1f / length);
        // Cross equals the dot product of the unrotated normal with point minus start, so a
        // negative value means point is on the other side and the normal is flipped; a point on
        // the line keeps the unflipped normal.
        if (Cross(start, end, point) < 0f)
        {
            normal.Scale(-1f);
        }
        return normal;
    }

    private static float Cross(Vector origin, Vector end, Vector point)
    {
        return (end.X - origin.X) * (point.Y - origin.Y) - (end.Y - origin.Y) * (point.X - origin.X);
    }

    private static bool OnSegment(Vector start, Vector end, Vector point)
    {
        return point.X >= Math.Min(start.X, end.X) && point.X <= Math.Max(start.X, end.X)
            && point.Y >= Math.Min(start.Y, end.Y) && point.Y <= Math.Max(start.Y, end.Y);
    }
}
