/*
 * Combines three input rules into one decision: ManeuverPlanner runs BrakeRule, YieldRule and
 * CruiseSpeedRule in that order. Every rule, like the planner itself, reports a stop flag through
 * IsFollowing, an amount or distance through OffsetX, and a value through OffsetY that comes
 * either from Geometry.Angle or from the seed. SetZoom resets all of them and seeds OffsetY with
 * the given value, and SetFollow then recomputes them from current input on each call. The only
 * shared state is the cruise rule's OverrideActive flag, which the planner sets and the cruise
 * rule clears.
 */
using System;
using System.Collections.Generic;

internal class ManeuverPlanner : ICameraRig
{
    private bool blocked;
    private float lookahead;
    private float targetSpeed;
    private CruiseSpeedRule cruiseRule = new CruiseSpeedRule();
    /// <summary>
    /// Evaluated in insertion order on every pass; that order decides which rule's values win in
    /// SetFollow and lets the override flag be set before cruiseRule runs.
    /// </summary>
    private List<ICameraRig> rules = new List<ICameraRig>();

    public ManeuverPlanner()
        : base()
    {
        rules.Add(new BrakeRule());
        rules.Add(new YieldRule());
        rules.Add(cruiseRule);
    }

    public void SetZoom(float speed)
    {
        foreach (ICameraRig c in rules)
        {
            c.SetZoom(speed);
        }
        // Clearing the planner's own outputs after resetting the rules keeps a fresh planner from
        // reporting a stale stop or lookahead; targetSpeed starts at the seed until SetFollow
        // replaces it.
        blocked = false;
        lookahead = 0f;
        targetSpeed = speed;
    }

    public void SetFollow(bool engaged)
    {
        foreach (ICameraRig c in rules)
        {
            c.SetFollow(engaged);
            // Because cruiseRule is last in the list, an override raised here by the brake or
            // yield rule is already set when cruiseRule.SetFollow runs later in this same loop. It
            // also stays set on later calls until the cruise rule clears it or SetZoom runs.
            if (c != cruiseRule)
            {
                if (c.IsFollowing || c.OffsetX > 0f)
                {
                    cruiseRule.OverrideActive = true;
                }
            }
        }
        blocked = false;
        lookahead = 0f;
        // Takes the cruise value only when IsEngaged holds and nothing has overridden it;
        // otherwise targetSpeed keeps whatever it held from the previous call.
        if (IsEngaged && !cruiseRule.OverrideActive)
        {
            targetSpeed = cruiseRule.CruiseSpeed;
        }
        foreach (ICameraRig c in rules)
        {
            if (c.IsFollowing)
            {
                blocked = true;
                break;
            }
        }
        if (!blocked)
        {
            // There is no break, so the last rule with a positive OffsetX wins. For example, with
            // brake at 0.5, yield at 0 and cruise at 3, lookahead ends as 3 and targetSpeed as the
            // cruise rule's value. When blocked, lookahead stays 0.
            foreach (ICameraRig c in rules)
            {
                if (c.OffsetX > 0f)
                {
                    lookahead = c.OffsetX;
                    targetSpeed = c.OffsetY;
                }
            }
        }
    }

    public bool IsEngaged
    {
        get { return GameEngine.Instance.GameSurface.IsAlive && GameEngine.Instance.Settings.AutoRun; }
    }

    public bool IsBlocked
    {
        get { return blocked; }
    }

    public float LookaheadDistance
    {
        get { return lookahead; }
    }

    public float TargetSpeed
    {
        get { return targetSpeed; }
    }

    bool ICameraRig.IsFollowing
    {
        get { return IsBlocked; }
    }

    float ICameraRig.OffsetX
    {
        get { return LookaheadDistance; }
    }

    float ICameraRig.OffsetY
    {
        get { return TargetSpeed; }
    }
}

internal class CruiseSpeedRule : ICameraRig
{
    private bool stopRequested;
    private float stopDistance;
    private float cruiseSpeed;
    private bool overrideActive;

    public void SetZoom(float speed)
    {
        stopRequested = false;
        stopDistance = 0f;
        cruiseSpeed = speed;
        overrideActive = false;
    }

    /// <summary>
    /// Set by ManeuverPlanner when another rule is active; while it is true, SetFollow stops
    /// copying the pointer angle into cruiseSpeed.
    /// </summary>
    public bool OverrideActive
    {
        get
        {
            return overrideActive;
        }

        set
        {
            overrideActive = value;
        }
    }

    public void SetFollow(bool engaged)
    {
        stopRequested = false;
        stopDistance = 0f;
        IPlayerStats stats = GameEngine.Instance.GameSurface;
        if (stats.IsAlive)
        {
            // A height of 0 or below skips the pointer update, and if Action is also held, it
            // makes the rule request a stop.
            float height = GameSession.Instance.GetHeightAt(stats.PointerX, stats.PointerY);
            if (height > 0f)
            {
                Accumulator position = new Accumulator(Geometry.Angle(stats.PointerX, stats.PointerY));
                // The override lapses once the pointer angle differs from the stored value by more
                // than 5 as measured by DeltaTo: a difference of 6 clears it, while 4 keeps it.
                if (Math.Abs(position.DeltaTo(new Accumulator(cruiseSpeed))) > 5f)
                {
                    overrideActive = false;
                }
                if (!overrideActive)
                {
                    cruiseSpeed = position.Angle;
                }
            }
            // Stop or Cancel takes precedence over Action: it clears the override, requests a stop
            // and returns before the Action check.
            if (stats.IsButtonDown(ButtonCode.Stop) || stats.IsButtonDown(ButtonCode.Cancel))
            {
                overrideActive = false;
                stopRequested = true;
                return;
            }
            if (stats.IsButtonDown(ButtonCode.Action) && engaged)
            {
                overrideActive = false;
                // With Action held, a point of height 0 or less becomes a stop, and a positive
                // height becomes the stop distance reported as OffsetX.
                if (height <= 0f)
                {
                    stopRequested = true;
                }
                else if (height > 0f)
                {
                    stopDistance = height;
                }
            }
        }
    }

    public bool StopRequested
    {
        get { return stopRequested; }
    }

    public float StopDistance
    {
        get { return stopDistance; }
    }

    public float CruiseSpeed
    {
        get { return cruiseSpeed; }
    }

    bool ICameraRig.IsFollowing
    {
        get { return StopRequested; }
    }

    float ICameraRig.OffsetX
    {
        get { return StopDistance; }
    }

    float ICameraRig.OffsetY
    {
        get { return CruiseSpeed; }
    }
}

internal class YieldRule : ICameraRig
{
    private bool yieldRequested;
    private float yieldDistance;
    private float followSpeed;

    public void SetZoom(float speed)
    {
        yieldRequested = false;
        yieldDistance = 0f;
        followSpeed = speed;
    }

    public void SetFollow(bool engaged)
    {
        yieldRequested = false;
        yieldDistance = 0f;
        IPlayerStats stats = GameEngine.Instance.GameSurface;
        // When slot 0 is not unlocked or engaged is false, only the reset above runs, and
        // followSpeed keeps its previous value.
        if (GameEngine.Instance.GameSurface.IsUnlocked(0) && engaged)
        {
            followSpeed = Geometry.Angle(
                stats.GetBestTime(0),
                stats.GetSecondaryY(0));
            float height = GameSession.Instance.GetHeightAt(
                stats.GetBestTime(0),
                stats.GetSecondaryY(0));
            if (height <= 0f)
            {
                yieldRequested = true;
            }
            else if (height > 0f)
            {
                yieldDistance = height;
            }
        }
    }

    public bool YieldRequested
    {
        get { return yieldRequested; }
    }

    public float YieldDistance
    {
        get { return yieldDistance; }
    }

    public float FollowSpeed
    {
        get { return followSpeed; }
    }

    bool ICameraRig.IsFollowing
    {
        get { return YieldRequested; }
    }

    float ICameraRig.OffsetX
    {
        get { return YieldDistance; }
    }

    float ICameraRig.OffsetY
    {
        get { return FollowSpeed; }
    }
}

internal class BrakeRule : ICameraRig
{
    private bool brakeRequested;
    private float brakeAmount;
    private float brakeSteer;

    public void SetZoom(float speed)
    {
        brakeRequested = false;
        brakeAmount = 0f;
        brakeSteer = speed;
    }

    public void SetFollow(bool engaged)
    {
        brakeRequested = false;
        brakeAmount = 0f;
        IPlayerStats stats = GameEngine.Instance.GameSurface;
        // Holding any of these six buttons forces a stop and skips the stick reading, so
        // brakeAmount stays 0.
        if (stats.IsButtonDown(ButtonCode.DPadLeft) ||
            stats.IsButtonDown(ButtonCode.DPadRight) ||
            stats.IsButtonDown(ButtonCode.DPadUp) ||
            stats.IsButtonDown(ButtonCode.DPadDown) ||
            stats.IsButtonDown(ButtonCode.ShoulderLeft) ||
            stats.IsButtonDown(ButtonCode.ShoulderRight))
        {
            brakeRequested = true;
        }
        else
        {
            float horizontal = stats.GetButtonTime(ButtonCode.StickRight) -
                stats.GetButtonTime(ButtonCode.StickLeft);
            float vertical = stats.GetButtonTime(ButtonCode.StickUp) -
                stats.GetButtonTime(ButtonCode.StickDown);
            float angle;
            float magnitude;
            // Only the angle uses the negated vertical; the magnitude, clamped to 1 below, is the
            // value reported as OffsetX.
            angle = Geometry.Angle(horizontal, -vertical);
            magnitude = Geometry.Distance(horizontal, vertical);
            if (magnitude > 1f)
            {
                magnitude = 1f;
            }
            // With no stick input the magnitude is 0, so brakeSteer keeps its previous value,
            // which SetZoom seeded.
            if (magnitude > 0f)
            {
                brakeAmount = magnitude;
                brakeSteer = angle;
            }
        }
    }

    public bool BrakeRequested
    {
        get { return brakeRequested; }
    }

    public float BrakeAmount
    {
        get { return brakeAmount; }
    }

    public float BrakeSteer
    {
        get { return brakeSteer; }
    }

    bool ICameraRig.IsFollowing
    {
        get { return BrakeRequested; }
    }

    float ICameraRig.OffsetX
    {
        get { return BrakeAmount; }
    }

    float ICameraRig.OffsetY
    {
        get { return BrakeSteer; }
    }
}
