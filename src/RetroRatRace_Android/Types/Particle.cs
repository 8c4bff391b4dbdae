using System;

// A glowing dot: moves along Angle at Speed (slowed by friction) plus a drift velocity;
// Size is its brightness, fading by sizeDecay a frame (gone at 0); radius is its drawn size, times growth a frame.
internal class Particle : IPoolItem
{
    private float x, y, previousX, previousY;
    private float angle, speed, friction;
    private float size, sizeDecay;
    private float radius, growth;
    private float velocityX, velocityY;
    private uint frame;
    private bool active;

    public bool IsActive
    {
        get { return active; }
        set { active = value; }
    }

    public float Size
    {
        get { return size; }
        set { size = value; }
    }

    public float Speed
    {
        get { return speed; }
        set { speed = value; }
    }

    public uint Frame
    {
        get { return frame; }
        set { frame = value; }
    }

    public void SetParticle(float x, float y, float angle, float speed, float friction, float size, float sizeDecay, float radius, float growth, uint frame)
    {
        this.x = x;
        this.y = y;
        // Previous equals the start point, so before the first Update, Intersects sees a
        // zero-length step.
        this.previousX = x;
        this.previousY = y;
        this.angle = angle;
        this.speed = speed;
        this.friction = friction;
        this.size = size;
        this.sizeDecay = sizeDecay;
        this.radius = radius;
        this.growth = growth;
        this.frame = frame;
        // Drift is cleared here, so callers that want it set it afterwards, as Spawn does.
        this.velocityX = 0f;
        this.velocityY = 0f;
        this.active = true;
    }

    public void SetSimpleParticle(float x, float y, float angle, float speed, float size, float sizeDecay, float radius, float growth, uint frame)
    {
        SetParticle(x, y, angle, speed, 0f, size, sizeDecay, radius, growth, frame);
    }

    // Starts a particle that only drifts with the velocity (vx, vy).
    public void Spawn(float x, float y, float vx, float vy, float size, float sizeDecay, float radius, float growth, uint frame)
    {
        SetSimpleParticle(x, y, 0f, 0f, size, sizeDecay, radius, growth, frame);
        SetVelocity(vx, vy);
    }

    public void SetVelocity(float vx, float vy)
    {
        velocityX = vx;
        velocityY = vy;
    }

    public void SetVelocity(Vector velocity)
    {
        SetVelocity(velocity.X, velocity.Y);
    }

    public void Update(float scrollX, float scrollY)
    {
        if (!active)
        {
            return;
        }
        // The last position is shifted by the scroll, so the swept segment used by Intersects and
        // Bounce stays in the current coordinates.
        previousX = x + scrollX;
        previousY = y + scrollY;
        x = previousX + Geometry.PolarX(angle, speed) + velocityX;
        y = previousY + Geometry.PolarY(angle, speed) + velocityY;
        // Friction slows only the polar speed, and never below zero. The drift velocity is not
        // slowed here.
        speed = Math.Max(0f, speed - friction);
        radius *= growth;
        size -= sizeDecay;
        // The particle ends once its brightness reaches zero. With sizeDecay 0 it lives until the
        // pool is reset.
        if (size <= 0f)
        {
            active = false;
        }
    }

    // Did the last step cross the segment start-end?
    public bool Intersects(Vector start, Vector end)
    {
        return Collision.SegmentsIntersect(new Vector(previousX, previousY), new Vector(x, y), start, end);
    }

    public bool IsWithin(Vector center, float distance)
    {
        return Geometry.Distance(x - center.X, y - center.Y) <= distance;
    }

    // Bounces off the segment start-end: back to the last position, heading mirrored and turned by up to
    // spread/2 degrees at random, speed times damping (at most maxSpeed). Returns the new heading as a unit vector.
    public Vector Bounce(Vector start, Vector end, float damping, float maxSpeed, Random random, float spread)
    {
        // The normal points towards the side the particle came from.
        Vector normal = Collision.NormalTowards(start, end, new Vector(previousX, previousY));
        Vector heading = new Vector();
        heading.SetPolar(angle, 1f);
        float into = heading.X * normal.X + heading.Y * normal.Y;
        // Only a heading that points into the segment is mirrored, as h - 2(h·n)n. A heading
        // already leaving it is kept.
        if (into < 0f)
        {
            heading.Subtract(Vector.Scaled(normal, 2f * into));
        }
        float drift = velocityX * normal.X + velocityY * normal.Y;
        if (drift < 0f)
        {
            velocityX -= 2f * drift * normal.X;
            velocityY -= 2f * drift * normal.Y;
        }
        velocityX *= damping;
        velocityY *= damping;
        // NextDouble is in [0,1), so the random turn lies in [-spread/2, spread/2).
        angle = heading.Angle + ((float)random.NextDouble() - 0.5f) * spread;
        speed = Math.Min(speed * damping, maxSpeed);
        // Stepping back to the last position keeps the particle from staying past the segment.
        x = previousX;
        y = previousY;
        Vector result = new Vector();
        result.SetPolar(angle, 1f);
        return result;
    }

    public void Draw(IMeshWriter writer, float originX, float originY, float alpha)
    {
        if (!active)
        {
            return;
        }
        // Brightness is clamped at 1, so any size above 1 draws fully bright, and alpha then fades
        // the whole dot.
        writer.WriteDot(frame, x - originX, y - originY, radius, new Rgba(Math.Min(1f, size) * alpha));
    }
}
