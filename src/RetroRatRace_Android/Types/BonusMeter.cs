using System;

// A 0..1 meter; Current is the value eased by CycleType.
internal class BonusMeter
{
    public enum TweenMode
    {
        ZERO_TO_ONE,
        ONE_TO_ZERO
    }

    private float value;

    public BonusMeter(float value)
    {
        Value = value;
    }

    public float Value
    {
        get { return value; }
        set { this.value = Math.Max(0f, Math.Min(1f, value)); }
    }

    public TweenMode CycleType { get; set; }

    public float Current
    {
        get { return Tween(value, CycleType); }
    }

    public float Lerp(float from, float to)
    {
        // This uses the raw value; LerpEased uses the eased Current instead.
        return from + (to - from) * value;
    }

    public float LerpEased(float from, float to)
    {
        return from + (to - from) * Current;
    }

    // ZERO_TO_ONE eases out (fast start, gentle arrival); ONE_TO_ZERO eases in (gentle start, fast end).
    public static float Tween(float t, TweenMode mode)
    {
        // Both modes map 0 to 0 and 1 to 1. At 0.5, ZERO_TO_ONE gives about 0.707 and ONE_TO_ZERO
        // about 0.293.
        t = Math.Max(0f, Math.Min(1f, t));
        if (mode == TweenMode.ZERO_TO_ONE)
        {
            return (float)Math.Sin(t * Math.PI * 0.5);
        }
        return 1f - (float)Math.Cos(t * Math.PI * 0.5);
    }
}
