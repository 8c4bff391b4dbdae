/*
 * A single flame jet. Each tick it moves by its velocity, gains acceleration while thrusting,
 * spins its small diamond mesh and sheds trail particles every other frame. On the tick its Y
 * reaches stopHeight it plays an effect and emits a burst of particles, and after that only its
 * particles keep updating and drawing. A pulsing jet turns thrust off and on at random intervals
 * and reverses its horizontal acceleration each time thrust comes back. IsOut and IsFullyLit let
 * the owning group follow its progress.
 */
using System;

internal class FlameJet : GameEntity
{
    public override void Update(float scale) { }

    private const float RoofSpinSpeed = 40;

    private const float SensorSpeed = 120;

    private Mesh mesh;

    private Vector position;

    private Vector velocity;

    private Vector acceleration;

    private float stopHeight;

    private int burstCount;

    private bool pulsing;

    private bool thrusting;

    private int toggleCountdown;

    private Random random = new Random();

    /// <summary>
    /// Trail and burst particles share this pool of 200. When GetNextResource returns null, that
    /// particle is skipped.
    /// </summary>
    private ObjectPool<Particle> particles = new ObjectPool<Particle>(StringTable.Get(8853), 200);

    private Accumulator spin = new Accumulator(0);

    public bool IsOut
    {
        get
        {
            return !HasStopped;
        }
    }

    /// <summary>
    /// Stays false after stopping until every pooled particle has finished.
    /// </summary>
    public bool IsFullyLit
    {
        get
        {
            return HasStopped && !particles.HasActive;
        }
    }

    /// <summary>
    /// Any assignment, true or false, scales velocity to a tenth and sets the X acceleration to the
    /// size of the Y acceleration. For example, velocity (0.15, -0.5) with acceleration (0, -0.005)
    /// becomes velocity (0.015, -0.05) with acceleration X 0.005.
    /// </summary>
    public bool PulseEnabled
    {
        set
        {
            pulsing = value;
            velocity.Scale(0.1f);
            acceleration.X = Math.Abs(acceleration.Y);
        }
    }

    public FlameJet(Level world, Vector position, Vector velocity, Vector acceleration, float stopHeight, int
        burstCount, uint lineColor, uint bloodColor, float lineThickness, float bloodThickness) : base(world)
    {
        var width = 5f;

        var height = 10f;

        this.position = position;
        this.velocity = velocity;
        this.acceleration = acceleration;
        this.stopHeight = stopHeight;
        this.burstCount = burstCount;

        pulsing = false;
        // Thrust starts on with a countdown of 0, so a pulsing jet toggles to coasting on its
        // first tick.
        thrusting = true;
        toggleCountdown = 0;

        mesh = new Mesh();
        FlameJet.BuildShape(mesh, width, height, lineColor, lineThickness, bloodColor, bloodThickness);
    }

    /// <summary>
    /// Adds four vertices: the origin, left (-width, .25h), a tip at -.75h and right (width, .25h),
    /// joined in a closed loop 0-1-2-3-0. For width 5 and height 10 the tip is at (0, -7.5).
    /// vertexColor goes to the vertices and edgeColor to the edges.
    /// </summary>
    public static void BuildShape(Mesh target, float width, float height, uint vertexColor, float vertexThickness,
        uint edgeColor, float edgeThickness)  //Creates the lines for the shape
    {
        target.AddVertex(new Vertex(0, 0, 0, vertexColor, vertexThickness));
        target.AddVertex(new Vertex(-width, (height * .25f), 0, vertexColor, vertexThickness));
        target.AddVertex(new Vertex(0, -(height * .75f), 0, vertexColor, vertexThickness));
        target.AddVertex(new Vertex(width, (height * .25f), 0, vertexColor, vertexThickness));

        target.AddEdge(new Edge(0, 1, edgeColor, edgeThickness));
        target.AddEdge(new Edge(1, 2, edgeColor, edgeThickness));
        target.AddEdge(new Edge(2, 3, edgeColor, edgeThickness));
        target.AddEdge(new Edge(3, 0, edgeColor, edgeThickness));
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
        if (!HasStopped)
        {
            UpdatePulse();
            IBounds viewport = GameEngine.Instance.Game.Bounds;

            // Loop volume rises as the jet climbs: 0 at Bottom, 70 at Y equal to Height, capped at
            // 70 above that. There is no lower bound, so it is negative below Bottom. For example,
            // with Top 100 and Height 400, Y 450 gives 35.
            var ease = (1f - (position.Y - viewport.Height) / (viewport.Bottom - viewport.Height)) * 70;
            if (ease > 70) ease = 70;

            // Motion is applied per tick and ignores elapsed.
            position.Add(velocity);
            spin.Angle += 4;

            if (thrusting)
            {
                GameEngine.Instance.Audio.ScheduleLoop(3, 1, ease, 1);
                // Acceleration is applied only while thrusting, so a pulsing jet coasts during its
                // off phase.
                velocity.Add(acceleration);
            }

            Pose pose = default(Pose);
            pose.SetIdentity();
            pose.Rotate(spin.Angle);
            pose.Translate(position.X, position.Y, 0);
            mesh.Transform = pose;
            mesh.Update();

            if (GameEngine.Instance.FrameNumber % 2 == 0)  // every other tick
            {
                SpawnTrail();
            }

            // Checked again after moving. Because the outer test needs the jet still rising, the
            // effect and Burst run exactly once, on the tick it crosses stopHeight.
            if (HasStopped)
            {
                var intensity = 1 + .5f * (float)random.NextDouble();
                GameEngine.Instance.Audio.PlayEffect(0, 2, 100, intensity);
                Burst();
            }
        }
        // Runs even after stopping, so the burst plays out and IsFullyLit can eventually become
        // true.
        particles.Update();
    }

    /// <summary>
    /// When the countdown reaches zero thrust flips. Turning thrust on waits 5 to 11 ticks and
    /// mirrors acceleration X, and turning it off waits 10 to 29 ticks, since Next excludes the
    /// upper bound.
    /// </summary>
    private void UpdatePulse()
    {
        if (pulsing)
        {
            if (toggleCountdown <= 0)
            {
                thrusting = !thrusting;

                if (thrusting)
                {
                    toggleCountdown = random.Next(5, 12);
                    acceleration.X = -acceleration.X;
                }
                else
                {
                    toggleCountdown = random.Next(10, 30);
                }
            }
            else
            {
                toggleCountdown--;
            }
        }
    }

    public override bool IntersectsRect(IBounds viewPort, float marginX, float marginY)
    {
        return true;
    }

    public override void Render(IRenderContext renderContext, IMeshWriter matrix, bool highlighted)
    {
        // The mesh disappears once the jet stops, while its particles keep drawing.
        if (!HasStopped)
            mesh.Draw(matrix, 1);
        particles.Draw(matrix, 0, 0);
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

    /// <summary>
    /// Smaller Y is further along the jet's path, so reaching or passing stopHeight counts as
    /// stopped.
    /// </summary>
    private bool HasStopped
    {
        get
        {
            return position.Y <= stopHeight;
        }
    }

    private void SpawnTrail()
    {
        uint color;

        // Trail particles use vertex 0's colour while thrusting and colour id 18 while coasting.
        if (thrusting)
        {
            color = (mesh.GetVertex(0) as Vertex).ColorId;
        }
        else
        {
            color = 18;
        }
        var particle = particles.GetNextResource();
        if (particle != null)
        {
            // Direction is 160 to 200, speed 0 to 1, friction .1 to about .3, and size .8 to 1.
            // The size shrinks by size/120 per step.
            float direction = 160 + (float)random.NextDouble() * 40;
            float speed = 1f * (float)random.NextDouble();
            float friction = .1f + .20000002f * (float)random.NextDouble();
            float size = .8f + (float)random.NextDouble() * .2f;

            particle.SetParticle(position.X, position.Y, direction, speed, friction, size, size / 120, FixedValues.Instance.Tuning09, FixedValues.Instance.Tuning10, color);
        }
    }

    private void Burst()
    {
        // Emits burstCount particles, each seeded with the jet's position and velocity at the
        // moment it stopped.
        for (var i = 0; i < burstCount; ++i)
        {
            SpawnBurstParticle(position.X, position.Y, 5, velocity.X, velocity.Y);
        }
    }

    private void SpawnBurstParticle(float x, float y, float speed, float inheritX, float inheritY)
    {
        uint c;
        // A pulsing jet uses vertex 0's colour one time in three and id 18 otherwise. A normal jet
        // uses vertex 0's colour half the time and id 16 otherwise.
        if (pulsing)
        {
            if (random.Next(3) == 0)
            {
                c = (mesh.GetVertex(0) as Vertex).ColorId;
            }
            else
            {
                c = 18;
            }
        }
        else
        {
            if (random.Next(2) == 0)
            {
                c = (mesh.GetVertex(0) as Vertex).ColorId;
            }
            else
            {
                c = 16;
            }
        }

        var po = particles.GetNextResource();
        if (po != null)
        {
            // Direction is 0 to 358. With speed 5, vel falls between 4.5 and 5.5 and lf between 45
            // and 105, and size .75 shrinks by .75/lf.
            float dir = random.Next(0, 359);
            float vel = speed * .9f + speed * .2f * (float)random.NextDouble();
            float fric = .1f + .5f * (float)random.NextDouble();
            float lf = 45 + 60f * (float)random.NextDouble();
            float start = .05f + .45f * (float)random.NextDouble();
            float end = .75f;

            po.SetParticle(x, y, dir, vel, fric, end, end / lf, FixedValues.Instance.Tuning19, FixedValues.Instance.Tuning20, c);
            // Adds 5% to 50% of the jet's velocity to the particle, so bursts drift along the
            // jet's last heading.
            po.SetVelocity(inheritX * start, inheritY * start);
        }
    }
}
