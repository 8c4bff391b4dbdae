/*
 * Spawns groups of rising flame jets into a level and tracks whether they have all finished. Each
 * concrete group overrides Populate to place its FlameJet entities, with positions worked out from
 * the game bounds, and overrides SpriteId to pick the label sprite. FlameJetGroup's constructor
 * calls Populate, and every AddFlame call registers a jet both in the group's own list and in the
 * world. Simulate runs only while the rat is in NoOpState. It fades the label in while any jet is
 * still rising, and once every jet has stopped and its particles are gone it moves the rat to
 * IntroState and pauses the engine.
 */
using System;
using System.Collections.Generic;

internal class TopFlameRow : FlameJetGroup
{
    public TopFlameRow(Level world) : base(world)
    {
    }

    protected override void Populate(Level world)
    {
        // get viewport rect
        var rect = GameEngine.Instance.Game.Bounds;

        // spawn configurations
        var y1 = rect.Bottom + 60;
        // Jets start below Bottom and move toward smaller Y until they reach their stop height.
        // For example, with Top 0 and Height 480, stop1 is 312 and stop2 is 158.4.
        var stop1 = rect.Top + rect.Height * .65f;

        var y2 = rect.Bottom + 40;
        var stop2 = rect.Top + rect.Height * .33f;

        // colors/thicknesses
        var lineColor = 16u;
        var bloodColor = 17u;

        var lineThickness = FixedValues.Instance.Tuning03;
        var bloodThickness = FixedValues.Instance.Tuning07;

        // Four jets sit at .33, .66, 1.33 and 1.66 times half the width, so each pair mirrors the
        // other about the centre, with the X velocity sign flipped. With Width 800 this first X is
        // Left + 132. The outer pair uses y1/stop1 and the inner pair climbs further to stop2.
        AddFlame(world,
            new FlameJet(world,
                new Vector(rect.Left + rect.Width * .5f * .33f, y1),
                new Vector(0.15f, -0.5f),
                new Vector(0f, (-0.005f)),
                stop1,
                80,
                lineColor,
                bloodColor,
                lineThickness,
                bloodThickness
            )
        );

        // This inner jet starts 20 units higher than the outer ones, rises faster and gains upward
        // speed twice as fast.
        AddFlame(world,
            new FlameJet(world,
                new Vector(rect.Left + rect.Width * .5f * .66f, y2),
                new Vector(0.1f, -0.6f),
                new Vector(0, (-0.01f)),
                stop2,
                80,
                lineColor,
                bloodColor,
                lineThickness,
                bloodThickness
            )
        );

        AddFlame(world,
            new FlameJet(world,
                new Vector(rect.Left + rect.Width * .5f * 1.33f, y2),
                new Vector(-0.1f, -0.6f),
                new Vector(0f, (-0.01f)),
                stop2,
                80,
                lineColor,
                bloodColor,
                lineThickness,
                bloodThickness)
        );

        AddFlame(world,
            new FlameJet(world,
                new Vector(rect.Left + rect.Width * .5f * 1.66f, y1),
                new Vector(-0.15f, -0.5f),
                new Vector(0, (-0.005f)),
                stop1,
                80,
                lineColor,
                bloodColor,
                lineThickness,
                bloodThickness
            )
        );
    }

    /// <summary>
    /// Read by FlameJetGroup.DrawOverlay as the sprite for the fading label.
    /// </summary>
    protected override uint SpriteId
    {
        get
        {
            return 93;
        }
    }
}

internal class OffsetFlameRow : FlameJetGroup
{
    public OffsetFlameRow(Level world) : base(world)
    {
    }

    /// <summary>
    /// Builds two rows of four jets. The second row starts lower, stops lower and is spread wider.
    /// </summary>
    protected override void Populate(Level world)
    {
        AddRow(world, 0f, 0f, 0f);
        AddRow(world, .1f, 80f, 60f);
    }

    /// <summary>
    /// screenShrink is subtracted from the left factors and added to the right ones, which pushes
    /// every jet outward by screenShrink half-widths. screenOffsetX is added to the start Y values
    /// and screenOffsetY is added to the stop heights.
    /// </summary>
    private void AddRow(Level world, float screenShrink, float screenOffsetX, float screenOffsetY)
    {
        // get viewport rect
        var rect = GameEngine.Instance.Game.Bounds;

        // spawn configurations
        var y1 = rect.Bottom + 80 + screenOffsetX;
        // For the second row (offsets 80 and 60), y1 is Bottom + 160 and stop1 is Top + .65*Height
        // + 60.
        var stop1 = rect.Top + (rect.Height * .65f) + screenOffsetY;

        var y2 = rect.Bottom + 40 + screenOffsetX;
        var stop2 = rect.Top + (rect.Height * .33f) + screenOffsetY;

        // colors/thicknesses
        var lineColor = 12u;
        var bloodColor = 13u;

        var lineThickness = FixedValues.Instance.Tuning01;
        var bloodThickness = FixedValues.Instance.Tuning05;

        AddFlame(world,
            new FlameJet(world,
                new Vector(rect.Left + rect.Width * .5f * (.33f - screenShrink), y1),
                new Vector(0.15f, -0.5f),
                new Vector(0, -0.01f),
                stop1,
                80,
                lineColor,
                bloodColor,
                lineThickness,
                bloodThickness
            )
        );
        AddFlame(world,
            new FlameJet(world,
                new Vector(rect.Left + rect.Width * .5f * (.66f - screenShrink), y2),
                new Vector(0.15f, -0.5f),
                new Vector(0, -0.01f),
                stop2,
                80,
                lineColor,
                bloodColor,
                lineThickness,
                bloodThickness
            )
        );
        AddFlame(world,
            new FlameJet(world,
                new Vector(rect.Left + rect.Width * .5f * (1.33f + screenShrink), y2),
                new Vector(-0.15f, -0.5f),
                new Vector(0, -0.01f),
                stop2,
                80,
                lineColor,
                bloodColor,
                lineThickness,
                bloodThickness)
        );
        AddFlame(world,
            new FlameJet(world,
                new Vector(rect.Left + rect.Width * .5f * (1.66f + screenShrink), y1),
                new Vector(-0.15f, -0.5f),
                new Vector(0, -0.01f),
                stop1,
                80,
                lineColor,
                bloodColor,
                lineThickness,
                bloodThickness
            )
        );
    }

    protected override uint SpriteId
    {
        get
        {
            return 95;
        }
    }
}

internal class FlameWave : FlameJetGroup
{
    public FlameWave(Level world) : base(world)
    {
    }

    /// <summary>
    /// Spawns ten jets that rise straight up. Each one's stop point and start point come from a
    /// running angle and offset.
    /// </summary>
    protected override void Populate(Level world)
    {
        var lineColor = 20u;
        var bloodColor = 19u;

        var lineThickness = FixedValues.Instance.Tuning04;
        var bloodThickness = FixedValues.Instance.Tuning08;

        // The angle grows by 36 for each of the ten jets, so together they cover 360.
        float angle = 0; // remember angle between lines
        float offset = 170; // stop point offset - first ones to appear are higher up

        for (uint i = 0; i < 10; ++i)
        {
            // Built with the four-argument Vector constructor from the current angle and 50. Only
            // its Y is used afterwards, as this jet's stop height.
            var start = new Vector(0, 0, angle, 50);
            Vector start2 = start;
            // The jet starts offset units below its stop. The offset grows from 170 to 350, so
            // later jets travel further before stopping.
            start2.Y += offset;

            AddFlame(world,
                new FlameJet(world,
                    start2,
                    new Vector(0, -1),
                    new Vector(0, -0.005f),
                    start.Y,
                    100,
                    lineColor,
                    bloodColor,
                    lineThickness,
                    bloodThickness
                )
            );
            angle += 36;
            offset += 20;
        }
    }

    protected override uint SpriteId
    {
        get
        {
            return 96;
        }
    }
}

internal class ArcFlameRow : FlameJetGroup
{
    public ArcFlameRow(Level world) : base(world)
    {
    }



    /// <summary>
    /// Places six jets at quarter steps of half the width, mirrored about the centre. The outer
    /// jets start lowest and stop lowest (80% down), while the inner jets climb to 30%.
    /// </summary>
    protected override void Populate(Level world)
    {
        // get viewport rect
        var rect = GameEngine.Instance.Game.Bounds;

        // spawn configurations
        var y1 = rect.Bottom + 60;
        var stop1 = rect.Top + rect.Height * .8f;

        var y2 = rect.Bottom + 50;
        var stop2 = rect.Top + rect.Height * .55f;

        var y3 = rect.Bottom + 40;
        var stop3 = rect.Top + rect.Height * .3f;

        // colors/thicknesses
        var lineColor = 14u;
        var bloodColor = 15u;

        var lineThickness = FixedValues.Instance.Tuning02;
        var bloodThickness = FixedValues.Instance.Tuning06;

        AddFlame(world,
            new FlameJet(world,
                new Vector(rect.Left + rect.Width * .5f * .25f, y1),
                new Vector(0.15f, -0.5f),
                new Vector(0f, (-0.005f)),
                stop1,
                90,
                lineColor,
                bloodColor,
                lineThickness,
                bloodThickness
            )
        );

        AddFlame(world,
            new FlameJet(world,
                new Vector(rect.Left + rect.Width * .5f * .5f, y2),
                new Vector(0.125f, -0.55f),
                new Vector(0, (-0.0075f)),
                stop2,
                90,
                lineColor,
                bloodColor,
                lineThickness,
                bloodThickness
            )
        );

        AddFlame(world,
            new FlameJet(world,
                new Vector(rect.Left + rect.Width * .5f * .75f, y3),
                new Vector(0.1f, -0.6f),
                new Vector(0, (-0.01f)),
                stop3,
                90,
                lineColor,
                bloodColor,
                lineThickness,
                bloodThickness)
        );

        AddFlame(world,
            new FlameJet(world,
                new Vector(rect.Left + rect.Width * .5f * 1.25f, y3),
                new Vector(-0.1f, -0.6f),
                new Vector(0, (-0.01f)),
                stop3,
                90,
                lineColor,
                bloodColor,
                lineThickness,
                bloodThickness)
        );

        AddFlame(world,
            new FlameJet(world,
                new Vector(rect.Left + rect.Width * .5f * 1.5f, y2),
                new Vector(-0.125f, -0.55f),
                new Vector(0, (-0.0075f)),
                stop2,
                90,
                lineColor,
                bloodColor,
                lineThickness,
                bloodThickness)
        );

        AddFlame(world,
            new FlameJet(world,
                new Vector(rect.Left + rect.Width * .5f * 1.75f, y1),
                new Vector(-0.15f, -0.5f),
                new Vector(0, (-0.005f)),
                stop1,
                90,
                lineColor,
                bloodColor,
                lineThickness,
                bloodThickness
            )
        );
    }
    protected override uint SpriteId
    {
        get
        {
            return 94;
        }
    }
}

internal abstract class FlameJetGroup : GameEntity
{
    /// <summary>
    /// Fade level for the label. Simulate moves it by 0.01 per tick, and DrawOverlay turns it into
    /// alpha, text size and vertical offset.
    /// </summary>
    private BonusMeter labelFade;

    protected abstract uint SpriteId
    {
        get;
    }

    /// <summary>
    /// Called from the FlameJetGroup constructor, before any subclass constructor body runs, so
    /// implementations must not depend on state set in those bodies.
    /// </summary>
    protected abstract void Populate(Level world);

    /// <summary>
    /// Field initializers run before the base constructor call, so this list already exists when
    /// Populate calls AddFlame from the constructor.
    /// </summary>
    private List<FlameJet> flames = new List<FlameJet>();

    public FlameJetGroup(Level world) : base(world)
    {
        labelFade = new BonusMeter(0);

        Populate(world);

        var random = new Random();

        // The stored SoundEnabled flag decides whether one jet picked at random in this group
        // pulses.
        if (ProgressStore.Instance.SoundEnabled)
        {
            var pulseIndex = random.Next(flames.Count);
            // When no jets were added, Next(0) returns 0, and this check keeps the empty list from
            // being indexed.
            if (pulseIndex < flames.Count && pulseIndex >= 0) flames[pulseIndex].PulseEnabled = true;
        }

        // Sets the flag for the next group: it becomes true one time in three.
        if (random.Next(3) == 0)
        {
            ProgressStore.Instance.SoundEnabled = true;
        }
        else
        {
            ProgressStore.Instance.SoundEnabled = false;
        }
    }
    public override void Update(float scale) { }

    /// <summary>
    /// Each jet is added to the world under a new GUID string, so keys never repeat and the world
    /// simulates and draws the jet separately from this group.
    /// </summary>
    protected void AddFlame(Level world, FlameJet flame)
    {
        this.flames.Add(flame);
        world.AddEntity(Guid.NewGuid().ToString(), flame);
    }

    public override bool IntersectsCircle(Vector center, float radius)
    {
        return false;
    }

    public override bool IntersectsSegment(Vector start, Vector end)
    {
        return false;
    }

    public override void DrawOutline(IRenderContext renderContext, ISpriteBatch spriteBatch)
    {
    }

    /// <summary>
    /// Snapshot on GameEntity calls CopyAt, so it throws for groups too.
    /// </summary>
    public override GameEntity CopyAt(Vector offset)
    {
        throw new EngineException(StringTable.Get(8837));
    }


    public override string Description
    {
        get
        {
            throw new EngineException(StringTable.Get(8837));
        }
    }

    public override void Simulate(float elapsed)
    {
        // Nothing is tracked unless the rat is in NoOpState, so the fade and the completion check
        // freeze in any other state.
        if (GameSession.Instance.Rat.State != NoOpState.Instance)
        {
            return;
        }
        // anyOut means at least one jet has not yet reached its stop height. allLit needs every
        // jet stopped with no live particles, and it stays true for an empty list.
        bool anyOut = false;
        var allLit = true;
        foreach (var flame in flames)
        {
            if (flame.IsOut)
            {
                anyOut = true;
            }
            if (!flame.IsFullyLit)
            {
                allLit = false;
            }
        }

        if (anyOut)
        {
            labelFade.Value += 0.01f;
        }
        else
        {
            labelFade.Value -= 0.01f;
        }

        // When all jets are finished the rat moves to IntroState and the engine pauses. While the
        // rat then stays out of NoOpState, this does not repeat.
        if (allLit)
        {
            GameSession.Instance.Rat.SetState(IntroState.Instance);
            GameEngine.Instance.SetPaused(true);
        }
    }

    /// <summary>
    /// Always reports overlap, so the group is never culled and its overlay is always considered
    /// for drawing.
    /// </summary>
    public override bool IntersectsRect(IBounds viewPort, float marginX, float marginY)
    {
        return true;
    }

    public override void Render(IRenderContext renderContext, IMeshWriter matrix, bool highlighted)
    {
    }

    public override void DrawOverlay(IRenderContext renderContext, ISpriteBatch spriteBatch, bool highlighted)
    {
        // Label alpha is 90% of the current fade value.
        var color = new Rgba(.5f, 1, 1, labelFade.Current * .9f);

        // Text size scales 18 by labelFade.Lerp(.4, 1), and the Y position moves up by
        // labelFade.Current * 5.
        spriteBatch.DrawWrapped(3, 18f * labelFade.Lerp(.4f, 1f),
            spriteBatch.Bounds.Left + 10, spriteBatch.Bounds.Top + 25f - labelFade.Current * 5, spriteBatch.Bounds.Width - 20, 60, SpriteId, SpriteFlags.MiddleAligned, Alignment.Center, color, 2f);
    }

    public override bool IsSolid
    {
        get
        {
            return false;
        }
    }

    public override bool IsInteractive
    {
        get
        {
            return false;
        }
    }

    public override void HandleEvent(RatController controller, IMotionTracker context)
    {
    }
}
