using System;

/// <summary>
/// Drives a value toward a target at a fixed step per tick. musicIndex records which sound
/// currently owns the ramp.
/// </summary>
abstract class ValueRamp<T> : IDisposable where T : AudioSourceBase
{
    const uint theInvalidMusicIndex = uint.MaxValue;

    // Target value reached per unit of game logic time.
    float targetValue;

    // How far the value moves per unit of game logic time.
    float fadeTimeStep;

    // Identifies the sound this ramp currently drives.
    uint musicIndex = theInvalidMusicIndex;

    bool disposed;

    public abstract float Duration{ get; }

    public abstract float Position{ get; }

    // Defines whether the derived ramp is active or not.
    protected abstract bool IsEnabled{ get; }

    // Called when the value has been ramped down to zero.
    protected abstract void OnZeroReached();

    // Current value defined by derived class.
    protected abstract float CurrentValue{ get; set; }

    protected abstract float OutputLevel{ get; set; }

    // Starts a transition on the given sound source.
    protected abstract void BeginTransition(AudioSourceBase obj, float newIteAngle, float newIteScale);

    // Explicitely applies the target value.
    protected abstract void ApplyTarget(float newIntensity, float newScale);

    // Moves the current value one step towards the target.
    public void Tick(float gameLogicTimeStep)
    {
        // Target and step both scale with the time step, so CurrentValue is per-step. For example,
        // targetValue 100 at a step of 0.5 gives a target of 50.
        float target = targetValue * gameLogicTimeStep;
        float step = fadeTimeStep * gameLogicTimeStep;

        // A negative frame count in SetFadeTimeFromFrames gives a negative step, so the ramp stays
        // frozen.
        if (step <= 0.0f) // Fast exit - ramp disabled.
            return;

        if (!IsEnabled)
            return;

        if (this.CurrentValue == target) // Fast exit - already at the target.
            return;

        float finalValue;

        if (target > this.CurrentValue)
        {
            finalValue = this.CurrentValue + step;

            // Clamp so the value never overshoots the target.
            if (finalValue >= target)
                finalValue = target;

            this.CurrentValue = finalValue;
        }
        else
        {
            finalValue = this.CurrentValue - step;

            if (finalValue <= target)
                finalValue = target;

            this.CurrentValue = finalValue;

            // Fires only while moving down and only on an exact zero. The clamp above lands
            // exactly on a target of zero.
            if (finalValue == 0.0f)
                OnZeroReached();
        }
    }

    // Starts ramping over time.
    public void Begin(T obj, uint musicIndex, float initialFade, float durationInFrames, bool setDirectly, float gameLogicTimeStep)
    {
        this.targetValue = initialFade;

        float startIteAngleFade = 0.0f;

        // With no positive duration the transition starts at the target. Otherwise it starts from
        // zero and ramps up.
        if (durationInFrames <= 0.0f)
            startIteAngleFade = initialFade * gameLogicTimeStep;

        // Uses a non-short-circuit OR, so both sides are evaluated. The sound is taken over when
        // another index owns the ramp or setDirectly forces it.
        if (!IsOwnedBy(musicIndex) | setDirectly)
        {
            BeginTransition(obj, startIteAngleFade, 1.0f);
            this.musicIndex = musicIndex;
        }
        else
            ApplyTarget(startIteAngleFade, 1.0f);

        SetFadeTimeFromFrames(durationInFrames);
    }

    // Resets the value to 0.
    public void Reset()
    {
        // OnZeroReached runs before CurrentValue is cleared.
        OnZeroReached();

        this.CurrentValue = 0.0f;
    }

    public void Release()
    {
        // Only acts if a sound has been assigned and the ramp is heading above zero.
        if (this.musicIndex != theInvalidMusicIndex && this.targetValue > 0.0f)
            ApplyTarget(0.0f, 1.0f);
    }

    public void Stop(float durationInFrames)
    {
        SetFadeTimeFromFrames(durationInFrames);
        this.targetValue = 0.0f;
    }

    public float Level
    {
        set
        {
            if (this.OutputLevel != value)
                this.OutputLevel = value;
        }
    }

    public bool IsOwnedBy(uint musicIndex)
    {
        return this.musicIndex == musicIndex;
    }

    public float Value
    {
        get
        {
            return this.CurrentValue;
        }
    }

    public void Scale(float mult)
    {
        this.CurrentValue = this.CurrentValue * mult;
    }

    ~ValueRamp()
    {
        Dispose(false);
    }

    // IDisposable:
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposed)
            return;

        disposed = true;
    }

    // Private method for setting the step based on duration as frame count.
    void SetFadeTimeFromFrames(float durationInFrames)
    {
        // With 60 frames this gives 100 / 60 / 60 ≈ 0.0278 per unit of time. A duration of 0 gives
        // an infinite step, so Tick jumps straight to the target.
        fadeTimeStep = 100.0f / durationInFrames / 60.0f;
    }
}
