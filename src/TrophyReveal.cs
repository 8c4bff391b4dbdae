/*
 * Builds the race results display. ResultsPanel's constructor compares the finished run with the
 * stored best time and updates the best time and saved medal. It then picks a message and colour,
 * and adds one MedalSparkle for the medal just earned (left) and one for the best medal (right).
 * MedalSparkle spins a five-point star mesh styled by medal, places it near a top corner adjusted
 * by the renderer's tilt, and sprays dust from random points of the star while the tilt is not
 * positive. ResultsPanel draws its text and bar as an overlay that pulses with a phase advanced
 * only while the tilt is zero.
 */
using System;
using System.Text;

internal class MedalSparkle : GameEntity
{
    public override void Update(float scale) { }

    private Mesh mesh;

    /// <summary>
    /// Passed, in pixels, as the dust size.
    /// </summary>
    private float sparkScale;

    /// <summary>
    /// Passed as the dust lifetime.
    /// </summary>
    private float sparkLife;

    /// <summary>
    /// True puts the star near the right edge, false near the left.
    /// </summary>
    private bool alternate;

    private Random random = new Random();

    private Accumulator spin = new Accumulator(0);

    public MedalSparkle(Level world, RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal medal, bool alternate) : base(world)
    {
        this.alternate = alternate;

        uint lineColor;
        uint edgeColor;
        float lineThickness;
        float edgeThickness;
        float outerRadius;
        float innerRadius;

        // Silver and Gold have their own settings, and every other medal takes the last branch.
        // ResultsPanel only creates sparkles for medals other than None, so in practice that
        // branch serves Bronze.
        if (medal == RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal.Silver)
        {
            sparkScale = .45f;
            sparkLife = 100;

            lineColor = 14u;
            edgeColor = 15u;

            lineThickness = FixedValues.Instance.Tuning02;
            edgeThickness = FixedValues.Instance.Tuning06;

            outerRadius = 11;
            innerRadius = 5.5f;
        }
        else if (medal == RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal.Gold)
        {
            sparkScale = .55f;
            sparkLife = 125;

            lineColor = 12u;
            edgeColor = 13u;

            lineThickness = FixedValues.Instance.Tuning01;
            edgeThickness = FixedValues.Instance.Tuning05;

            outerRadius = 12;
            innerRadius = 6;
        }
        else
        {
            sparkScale = .65f;
            sparkLife = 75;

            lineColor = 16u;
            edgeColor = 17u;

            lineThickness = FixedValues.Instance.Tuning03;
            edgeThickness = FixedValues.Instance.Tuning07;

            outerRadius = 10;
            innerRadius = 5;
        }

        mesh = new Mesh();
        MedalSparkle.BuildSparkShape(mesh, outerRadius, innerRadius, lineColor, lineThickness, edgeColor, edgeThickness);
    }

    /// <summary>
    /// Adds five outer vertices whose first argument steps by 72 from 0 and five inner ones offset
    /// by 36, using the outer and inner radius arguments. Each inner vertex (index + 5) is joined
    /// to outer vertices index and next, and next wraps 4 back to 0. That gives ten edges forming a
    /// closed star.
    /// </summary>
    public static void BuildSparkShape(Mesh target, float outerRadius, float innerRadius, uint vertexColor, float vertexThickness, uint edgeColor, float edgeThickness)
    {
        var step = 360f / 5; //72

        for (uint i = 0; i < 5; ++i)
        {
            target.AddVertex(new Vertex(i * step, outerRadius, vertexColor, vertexThickness));
        }
        for (uint i = 0; i < 5; ++i)
        {
            target.AddVertex(new Vertex((i + (1.0f / 2)) * step, innerRadius, vertexColor, vertexThickness));
        }
        for (uint index = 0; index < 5; ++index)
        {
            var next = index + 1;
            if (next >= 5)
            {
                next = 0;
            }
            target.AddEdge(new Edge(index, index + 5, edgeColor, edgeThickness));
            target.AddEdge(new Edge(next, index + 5, edgeColor, edgeThickness));
        }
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
        // Nothing moves or spawns while the rat's progress value is 0.
        if (GameSession.Instance.Rat.Progress.Value == 0)
        {
            return;
        }

        Pose pose = default(Pose);
        pose.SetIdentity();
        pose.Rotate(spin.Angle);
        // The angle is raised after it is applied, so each frame draws the previous angle.
        spin.Angle += 4;

        IBounds viewport = GameEngine.Instance.Game.Bounds;

        // The stars sit 65 below the top and 40 in from a side edge. Positive tilt raises them,
        // pushes them toward the edges and moves them back along Z.
        float y = viewport.Top + 65 - GameSession.Instance.Renderer.Tilt * 1.75f;

        float x;

        if (alternate)
        {
            x = viewport.Right - 40 + GameSession.Instance.Renderer.Tilt;
        }
        else
        {
            x = viewport.Left + 40 - GameSession.Instance.Renderer.Tilt;
        }

        pose.Translate(x, y, -GameSession.Instance.Renderer.Tilt * 10);
        mesh.Transform = pose;
        mesh.Project(800, true);

        // Dust spawns only while tilt is zero or negative, two particles per tick. Each one runs
        // from the star's centre toward a vertex picked at random, offset by the renderer origin.
        if (GameSession.Instance.Renderer.Tilt <= 0f)
        {
            for (uint i = 0; i < 2; ++i)
            {
                uint index = (uint)random.Next((int)mesh.VertexCount);
                FloatCommandBase value = mesh.GetPoint(index);
                GameSession.Instance.Effects.SpawnDust(
                    GameSession.Instance.Renderer.OriginX + x,
                    GameSession.Instance.Renderer.OriginY + y,
                    GameSession.Instance.Renderer.OriginX + value.X,
                    GameSession.Instance.Renderer.OriginY + value.Y,
                    (mesh.GetVertex(0) as Vertex).ColorId,
                    GameSession.Instance.Renderer.ScaleToPixels(sparkScale),
                    sparkLife);
            }
        }
    }

    public override bool IntersectsRect(IBounds viewPort, float marginX, float marginY)
    {
        return true;
    }

    public override void Render(IRenderContext renderContext, IMeshWriter matrix, bool highlighted)
    {
        mesh.Draw(matrix, GameSession.Instance.Renderer.ScaleToPixels(.8f));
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

internal class ResultsPanel : GameEntity
{
    public override void Update(float scale)
    {
    }

    private RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal earnedMedal;

    private RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal bestMedal;

    private StringBuilder text = new StringBuilder();

    private Rgba textColor = new Rgba(0.5f, 1f, 1f, 1f);

    private Glimmer glimmer = new Glimmer();

    /// <summary>
    /// world receives the sparkle entities, and level supplies the medal time limits.
    /// </summary>
    public ResultsPanel(Level world, Level level) : base(world)
    {
        Evaluate(level);
    }

    private void Evaluate(Level level)
    {
        // The previous medal is taken before the best time can change, so improvement is measured
        // against the old record.
        RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal previous = MedalFor(level, GameSession.Instance.BestTime);

        var newRecord = false;
        // A stored best time of 0 means there is no record yet, so any finished run becomes the
        // best.
        if (GameSession.Instance.ElapsedSeconds < GameSession.Instance.BestTime || GameSession.Instance.BestTime == 0f)
        {
            GameSession.Instance.BestTime = GameSession.Instance.ElapsedSeconds;
            newRecord = true;
        }

        // For example, with gold 30, silver 40 and bronze 50 and an old best of 45 (Bronze), a run
        // of 38 sets the best to 38 and earns Silver. That is higher than Bronze, so the silver
        // message shows the gold time as the next target.
        var earned = MedalFor(level, GameSession.Instance.ElapsedSeconds);

        GameSession.Instance.SaveMedal(earned);

        var best = MedalFor(level, GameSession.Instance.BestTime);
        GameSession.Instance.MedalResult = best;

        // Even the best time misses bronze, so the message quotes the bronze limit in red.
        if (best == RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal.None)
        {
            AppendText(84);
            text.AppendFormat(StringTable.Get(8843), level.BronzeTime);
            AppendText(85);
            textColor = new Rgba(1, 0, .05f, 1);
        }
        else if (earned > previous)
        {
            if (earned == RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal.Bronze)
            {
                AppendText(86);
                text.AppendFormat(StringTable.Get(8892), level.SilverTime);
                textColor = new Rgba(.75f, .5f, .15f, 1);
            }
            else if (earned == RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal.Silver)
            {
                AppendText(87);
                text.AppendFormat(StringTable.Get(8892), level.GoldTime);
                textColor = new Rgba(.85f, .85f, 1, 1);
            }
            else
            {
                AppendText(88);
                textColor = new Rgba(1, 1, .25f, 1);
            }
        }
        else if (best == RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal.Gold)
        {
            if (newRecord)
            {
                AppendText(89);
                textColor = new Rgba(1, 1, .5f, 1);
            }
            else
            {
                AppendText(90);
            }
        }
        else if (best == RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal.Silver)
        {
            AppendText(91);
            text.AppendFormat(StringTable.Get(8892), level.GoldTime);
        }
        else if (best == RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal.Bronze)
        {
            AppendText(92);
            text.AppendFormat(StringTable.Get(8892), level.SilverTime);
        }

        // The medal earned in this run sparkles on the left and the best medal on the right, so a
        // run that earns the best medal shows two matching stars.
        if (earned != RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal.None)
        {
            base.World.AddEntity(Guid.NewGuid().ToString(), new MedalSparkle(base.World, earned, false));
        }

        if (best != RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal.None)
        {
            base.World.AddEntity(Guid.NewGuid().ToString(), new MedalSparkle(base.World, best, true));
        }

        earnedMedal = earned;
        bestMedal = best;
    }

    public RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal EarnedMedal
    {
        get
        {
            return earnedMedal;
        }
    }

    public RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal BestMedal
    {
        get
        {
            return bestMedal;
        }
    }

    private void AppendText(uint item)
    {
        text.Append(GameEngine.Instance.Texts.BuildLabel(item));
    }

    /// <summary>
    /// Smaller times are better, and the thresholds are checked from Gold down, each inclusive. A
    /// score of 0 means no time and gives None, as does any time over the bronze limit.
    /// </summary>
    private RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal MedalFor(Level level, float score)
    {
        if (score == 0)
        {
            return RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal.None;
        }
        if (score <= level.GoldTime)
        {
            return RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal.Gold;
        }
        if (score <= level.SilverTime)
        {
            return RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal.Silver;
        }
        if (score <= level.BronzeTime)
        {
            return RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal.Bronze;
        }
        return RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal.None;
    }

    public override bool IntersectsCircle(Vector center, float radius)
    {
        return false;
    }

    public override bool IntersectsSegment(Vector start, Vector end)
    {
        return false;
    }

    public override bool IntersectsRect(IBounds viewPort, float marginX, float marginY)
    {
        return true;
    }

    public override void Render(IRenderContext renderContext, IMeshWriter matrix, bool highlighted)
    {
    }

    public override void DrawOutline(IRenderContext renderContext, ISpriteBatch spriteBatch)
    {
    }

    public override void DrawOverlay(IRenderContext renderContext, ISpriteBatch spriteBatch, bool highlighted)
    {
        // Alpha is the pixel-scaled .75 multiplied by a glimmer factor oscillating between .75 and
        // 1.
        var c = new Rgba(textColor.RedFraction, textColor.GreenFraction, textColor.BlueFraction, GameSession.Instance.Renderer.ScaleToPixels(.75f) * glimmer.Oscillate(.75f, 1f));

        // The text drops slightly as tilt rises, and its size pulses between 99% and 100% of 12
        // scaled pixels.
        spriteBatch.DrawWrappedText(3, GameSession.Instance.Renderer.ScaleToPixels(12f) * glimmer.Oscillate(.99f, 1f),
            spriteBatch.Bounds.Left + 10,
            spriteBatch.Bounds.Top + 30 + GameSession.Instance.Renderer.Tilt * .25f,
            spriteBatch.Bounds.Width - 20,
            40,
            text,
            SpriteFlags.MiddleAligned,
            Alignment.Center,
            c,
            false,
            2f);

        // A horizontal bar across the full overlay width, 50 below the top, whose thickness and
        // brightness pulse with the glimmer.
        spriteBatch.DrawAligned(7, 6,
            spriteBatch.Bounds.Left,
            spriteBatch.Bounds.Top + 50 + GameSession.Instance.Renderer.Tilt * .125f,
            spriteBatch.Bounds.Right,
            spriteBatch.Bounds.Top + 50 + GameSession.Instance.Renderer.Tilt * .125f,
            GameSession.Instance.Renderer.ScaleToPixels(30f) * glimmer.Oscillate(.8f, 1), Alignment.Center,
            new Rgba(GameSession.Instance.Renderer.ScaleToPixels(.4f) * glimmer.Oscillate(.8f, 1f)));
    }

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
        // The glimmer phase only advances while tilt is exactly zero, so the pulsing stops while
        // the view is tilted.
        if (GameSession.Instance.Renderer.Tilt == 0f)
        {
            glimmer.Phase += 0.01f;
        }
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
