using System;

// An angle in degrees, kept in [0, 360).
internal class Accumulator
{
    private float angle;

    public Accumulator(float angle)
    {
        Angle = angle;
    }

    public float Angle
    {
        get { return angle; }
        set
        {
            // The C# % operator keeps the sign of the dividend, so -90 stays -90 here and then
            // becomes 270.
            angle = value % 360f;
            if (angle < 0f)
            {
                angle += 360f;
            }
        }
    }

    // Signed shortest difference this - other, in (-180, 180].
    public float DeltaTo(Accumulator other)
    {
        return Geometry.AngleDelta(other.Angle, Angle);
    }

    // Turns towards the target by at most |step| degrees, the short way round.
    public void TurnTowards(Accumulator target, float step)
    {
        float delta = Geometry.AngleDelta(Angle, target.Angle);
        step = Math.Abs(step);
        if (Math.Abs(delta) <= step)
        {
            Angle = target.Angle;
        }
        else
        {
            // Turning from 350 towards 10 with step 5 gives 355.
            Angle = Angle + (delta > 0f ? step : -step);
        }
    }

    public void SnapTo(float step)
    {
        // Math.Round rounds halves to even, so 45 with step 90 snaps to 0 and 135 snaps to 180.
        // Step must be non-zero.
        Angle = (float)Math.Round(Angle / step) * step;
    }
}
