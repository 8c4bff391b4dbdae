/*
 * Holds a color as four float channels, normally 0 to 1. Bytes convert in by dividing by 255, and
 * ToColor converts back to Rgba by clamping and rounding. Blend combines two Rgba pixels into an
 * unclamped FloatColor, so an alpha above 1 from additive blending is capped only when the caller
 * turns it back into bytes. SampleGradient finds a position in a sorted list of stops and
 * interpolates between the two neighbouring FloatColor values with Lerp.
 */
using System.Collections.Generic;

/// <summary>
/// A color with channels stored as fractions between 0 and 1.
/// </summary>
internal struct FloatColor
{
    private float red;
    private float green;
    private float blue;
    private float alpha;

    public FloatColor(byte red, byte green, byte blue, byte alpha)
    {
        this.red = ToFraction(red);
        this.green = ToFraction(green);
        this.blue = ToFraction(blue);
        this.alpha = ToFraction(alpha);
    }

    public FloatColor(float red, float green, float blue, float alpha)
    {
        this.red = red;
        this.green = green;
        this.blue = blue;
        this.alpha = alpha;
    }

    public float Red
    {
        get { return red; }
        set { red = value; }
    }

    public float Green
    {
        get { return green; }
        set { green = value; }
    }

    public float Blue
    {
        get { return blue; }
        set { blue = value; }
    }

    public float Alpha
    {
        get { return alpha; }
        set { alpha = value; }
    }

    /// <summary>
    /// Interpolate each channel towards another color.
    /// </summary>
    public FloatColor Lerp(FloatColor other, float amount)
    {
        return new FloatColor(
            Interpolate(Red, other.Red, amount),
            Interpolate(Green, other.Green, amount),
            Interpolate(Blue, other.Blue, amount),
            Interpolate(Alpha, other.Alpha, amount));
    }

    /// <summary>
    /// Blend a source color over a destination color. With <see cref="Toggle.On"/> the alphas are added,
    /// otherwise the source is laid over the destination.
    /// </summary>
    public static FloatColor Blend(Rgba source, Rgba destination, Toggle mode)
    {
        float sourceWeight;
        float destinationWeight;
        float alpha;

        // Additive mode sums the alphas and weights each color by its share of the sum. For source
        // and destination alpha 0.5, the result alpha is 1 and each color weighs 0.5. The sum can
        // exceed 1 and is clamped only later by ToColor.
        if (mode == Toggle.On)
        {
            alpha = source.AlphaFraction + destination.AlphaFraction;
            // Both inputs are fully transparent, so the weights stay zero and the result is
            // transparent black rather than a division by zero.
            if (alpha == 0f)
            {
                sourceWeight = 0f;
                destinationWeight = 0f;
            }
            else
            {
                sourceWeight = source.AlphaFraction / alpha;
                destinationWeight = destination.AlphaFraction / alpha;
            }
        }
        else
        {
            // In over mode, the destination shows only where the source leaves coverage. With both
            // alphas 0.5, remaining is 0.5 and alpha is 0.5 + 0.25 = 0.75. The weights are then
            // 0.5/0.75 ≈ 0.667 for the source and 0.25/0.75 ≈ 0.333 for the destination.
            float remaining = 1f - source.AlphaFraction;
            alpha = source.AlphaFraction + destination.AlphaFraction * remaining;
            if (alpha == 0f)
            {
                sourceWeight = 0f;
                destinationWeight = 0f;
            }
            else
            {
                sourceWeight = source.AlphaFraction / alpha;
                destinationWeight = destination.AlphaFraction * remaining / alpha;
            }
        }

        // In both modes the weights sum to 1 when alpha is non-zero, so each color channel is a
        // weighted average of the two inputs.
        return new FloatColor(
            source.RedFraction * sourceWeight + destination.RedFraction * destinationWeight,
            source.GreenFraction * sourceWeight + destination.GreenFraction * destinationWeight,
            source.BlueFraction * sourceWeight + destination.BlueFraction * destinationWeight,
            alpha);
    }

    /// <summary>
    /// Return the color of a gradient at a position; outside the stops the result is transparent.
    /// </summary>
    public static Rgba SampleGradient(SortedList<float, FloatColor> stops, float position)
    {
        // With fewer than two stops there is no segment to interpolate, so an Rgba built from four
        // 1f values is returned.
        if (stops.Count < 2)
        {
            return new Rgba(1f, 1f, 1f, 1f);
        }

        if (position < stops.Keys[0] || position > stops.Keys[stops.Count - 1])
        {
            return new Rgba((byte)0, (byte)0, (byte)0, (byte)0);
        }

        for (int index = 0; index <= stops.Count - 2; index++)
        {
            float start = stops.Keys[index];
            float end = stops.Keys[index + 1];

            // A position exactly on a stop's key returns that stop unchanged. The last key is
            // reached by the next test instead, with amount 1.
            if (position == start)
            {
                return stops.Values[index].ToColor;
            }

            if (position > start && position <= end)
            {
                float span = end - start;
                if (span == 0f)
                {
                    return new Rgba(1f, 1f, 1f, 1f);
                }

                // Example: with stops at 0, 0.5 and 1, position 0.75 falls in the second segment
                // with amount (0.75 - 0.5) / 0.5 = 0.5. That gives the midpoint of the last two
                // stops.
                return stops.Values[index].Lerp(stops.Values[index + 1], (position - start) / span).ToColor;
            }
        }

        return new Rgba((byte)0, (byte)0, (byte)0, (byte)0);
    }

    public Rgba ToColor
    {
        get { return new Rgba(ToByte(red), ToByte(green), ToByte(blue), ToByte(alpha)); }
    }

    private static byte ToByte(float value)
    {
        if (value < 0f)
        {
            value = 0f;
        }

        if (value > 1f)
        {
            value = 1f;
        }

        // Clamps to 0..1 and rounds to nearest by adding 0.5 before truncating, so 0.5 becomes 128
        // and 1 becomes 255.
        return (byte)(value * 255f + 0.5f);
    }

    private static float ToFraction(byte value)
    {
        return value / 255f;
    }

    private float Interpolate(float from, float to, float amount)
    {
        // amount is not clamped, so values above 1 extrapolate past the target; ToColor clamps the
        // channels afterwards.
        return from + (to - from) * amount;
    }
}
