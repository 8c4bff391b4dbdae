/*
 * Pooled line effect: SetGib arms it, and each Update moves both ends by their own velocity plus
 * the scroll, shrinks those velocities by damping and lowers the brightness by fade until it
 * reaches zero, when the beam switches itself off. Intersects tests the line itself and also the
 * path its midpoint took during the last step, so a fast beam that jumped over a thin segment
 * between frames still registers.
 */
using System;

// A flying line (a gib or streak): both ends move with their velocities (times damping a frame);
// its brightness fades by fade a frame (gone at 0).
internal class Beam : IPoolItem
{
    private Vector start, end, previousStart, previousEnd;
    private Vector startVelocity, endVelocity;
    private float alpha, fade, width, damping;
    private uint color;
    private bool active;

    public bool IsActive
    {
        get { return active; }
        set { active = value; }
    }

    public Vector Start
    {
        get { return start; }
    }

    public Vector End
    {
        get { return end; }
    }

    /// <summary>
    /// Average of the two end velocities, which is how the midpoint moves; e.g. (2,0) and (4,2)
    /// give (3,1).
    /// </summary>
    public Vector Velocity
    {
        get { return new Vector((startVelocity.X + endVelocity.X) * 0.5f, (startVelocity.Y + endVelocity.Y) * 0.5f); }
    }

    public void SetGib(Vector start, Vector end, Vector startVelocity, Vector endVelocity, float alpha, float fade, float width, float damping, uint color)
    {
        this.start = start;
        this.end = end;
        this.previousStart = start;
        this.previousEnd = end;
        this.startVelocity = startVelocity;
        this.endVelocity = endVelocity;
        this.alpha = alpha;
        this.fade = fade;
        this.width = width;
        this.damping = damping;
        this.color = color;
        this.active = true;
    }

    public void Update(float scrollX, float scrollY)
    {
        if (!active)
        {
            return;
        }
        // Saved before moving so Intersects can sweep the midpoint from the previous frame's
        // position to this one.
        previousStart = start;
        previousEnd = end;
        start.Offset(startVelocity.X + scrollX, startVelocity.Y + scrollY);
        end.Offset(endVelocity.X + scrollX, endVelocity.Y + scrollY);
        startVelocity.Scale(damping);
        endVelocity.Scale(damping);
        alpha -= fade;
        // With alpha 1 and fade 0.25 the beam lasts four updates; alpha may start above 1, and
        // Draw clamps it to 1, so extra alpha only lengthens the visible life at full brightness.
        if (alpha <= 0f)
        {
            active = false;
        }
    }

    // Does the line (or the path of its middle in the last step) cross the segment from-to?
    public bool Intersects(Vector from, Vector to)
    {
        Vector middle = new Vector((start.X + end.X) * 0.5f, (start.Y + end.Y) * 0.5f);
        Vector previousMiddle = new Vector((previousStart.X + previousEnd.X) * 0.5f, (previousStart.Y + previousEnd.Y) * 0.5f);
        return Collision.SegmentsIntersect(start, end, from, to) || Collision.SegmentsIntersect(previousMiddle, middle, from, to);
    }

    public void Draw(IMeshWriter writer, float originX, float originY, float alpha)
    {
        if (!active)
        {
            return;
        }
        writer.WriteLine(color, start.X - originX, start.Y - originY, end.X - originX, end.Y - originY, width, new Rgba(Math.Min(1f, this.alpha) * alpha));
    }
}
