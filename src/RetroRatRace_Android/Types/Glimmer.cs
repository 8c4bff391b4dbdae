using System;

// A sine wave driven by a phase in radians.
internal class Glimmer
{
    public Glimmer()
    {
        Phase = 0f;
    }

    public float Phase { get; set; }

    // Swings between min and max as the phase advances.
    public float Oscillate(float min, float max)
    {
        // Sine's range of -1 to 1 becomes 0 to 1, so Phase 0 returns the midpoint of min and max.
        float wave = 0.5f + 0.5f * (float)Math.Sin(Phase);
        return min + (max - min) * wave;
    }
}
