/*
 * Owns five object pools of particles and beams; it spawns pooled effects with randomized
 * parameters, updates and draws them, and resolves their collisions against a segment. Each Spawn
 * method takes the next resource from one pool and does nothing when that pool returns null.
 * Bursts, points, splashes, flashes, rings, sparkles and twinkles all draw from the flakes pool,
 * so they compete for its 500 slots. UpdateCollisions handles each pool differently: drops bounce
 * or stop, sticks shatter into sparkles and twinkles, and flakes bounce. The particles pool is
 * drawn through DrawTopEffects, and the other four pools through DrawEffects.
 */
using System;

internal class EffectsSpawner
{
  /// <summary>
  /// Used only by SpawnBurst; every other random value in this class comes from the instance field
  /// rand.
  /// </summary>
  private static Random random = new Random();

  /// <summary>
  /// The second argument is the pool's capacity. Drops are the trail particles that
  /// UpdateCollisions and ApplyForceField act on.
  /// </summary>
  private ObjectPool<Particle> drops = new ObjectPool<Particle>("RatParts", 100);
  private ObjectPool<Beam> sticks = new ObjectPool<Beam>("RatPartsSticks", 15);
  private ObjectPool<Beam> lines = new ObjectPool<Beam>("RatPartsLines", 500);
  private ObjectPool<Particle> flakes = new ObjectPool<Particle>("RatPartsFlakes", 500);
  private ObjectPool<Particle> particles = new ObjectPool<Particle>("RatPartsParticles", 600);

  private Random rand = new Random();

  public EffectsSpawner()
  {
  }

  public void ResetAll()
  {
    drops.Reset();
    sticks.Reset();
    lines.Reset();
    flakes.Reset();
    particles.Reset();
  }

  public void Update(float xScroll, float yScroll)
  {
    drops.Update(xScroll, yScroll);
    sticks.Update(xScroll, yScroll);
    lines.Update(xScroll, yScroll);
    flakes.Update(xScroll, yScroll);
    particles.Update(xScroll, yScroll);
  }

  /// <summary>
  /// Calls the parameterless Update on each pool, unlike Update above, which passes scroll offsets.
  /// GameSession.Update calls this on every update.
  /// </summary>
  public void StopAll()
  {
    drops.Update();
    sticks.Update();
    lines.Update();
    flakes.Update();
    particles.Update();
  }

  /// <summary>
  /// The particles pool is drawn separately by DrawTopEffects, which GameSession calls in its
  /// background pass before the rat is rendered.
  /// </summary>
  public void DrawEffects(ISpriteBatch batcher, IMeshWriter meshWriter, float xpos, float ypos, float scale)
  {
    drops.Draw(meshWriter, xpos, ypos, scale);
    sticks.Draw(meshWriter, xpos, ypos, scale);
    lines.Draw(meshWriter, xpos, ypos, scale);
    flakes.Draw(meshWriter, xpos, ypos, scale);
  }

  public void DrawTopEffects(ISpriteBatch batcher, IMeshWriter meshWriter, float xpos, float ypos, float scale)
  {
    particles.Draw(meshWriter, xpos, ypos, scale);
  }

  public void SpawnBurst()
  {
    Particle flake = flakes.GetNextResource();
    if (flake != null)
    {
      // Places a stationary flake at a random point in [-50, 50) on each axis.
      flake.SetSimpleParticle((float)random.NextDouble() * 100f - 50f, (float)random.NextDouble() * 100f - 50f,
        0f, 0f, 1f, 0f, 10f, 1f, 0u);
    }
  }

  public void SpawnTrail(Vector position, Vector velocity, float angle, float speed, float strength)
  {
    Particle drop = drops.GetNextResource();
    if (drop != null)
    {
      // Each strength term maps strength 0..1 onto part of the full value. At strength 1, time is
      // 0.75, size is the base size, spread is 5 and decay is Setting39. At strength 0, time is
      // 0.1875, size and decay are a quarter, and spread is 2.5.
      float time = 0.75f * (0.25f + strength * 0.75f);
      float baseSize = FixedValues.TrailDropBaseSize;
      float size = baseSize * (0.25f + strength * 0.75f);
      float spread = 5f * (0.5f + strength * 0.5f);
      float decay = FixedValues.Setting39 * (0.25f + strength * 0.75f);
      // The heading is jittered uniformly within spread on either side of angle; for example,
      // angle 90 at strength 1 gives 85 to 95.
      drop.SetParticle(position.X, position.Y, angle - spread + (float)rand.NextDouble() * (spread * 2f), speed,
        time, size, baseSize / 45f, decay, 0.98f, 5u);
      drop.SetVelocity(velocity.X, velocity.Y);
    }
  }

  /// <summary>
  /// Tests every active item of three pools against the segment from start to end and notifies the
  /// segment through OnHit, passing true only for stick hits.
  /// </summary>
  public void UpdateCollisions(Vector start, Vector end, Segment segment, IMotionTracker tracker)
  {
    for (int i = 0; i < drops.Count; i++)
    {
      Particle drop = drops[i];
      if (drop.IsActive && drop.Intersects(start, end))
      {
        // A blocking segment stops drops on hazards and otherwise bounces them, grows them by 25
        // percent and pushes the rat. A non-blocking segment only switches the drop to frame 10.
        if (segment.BlocksParticles)
        {
          if (segment.IsHazard)
          {
            drop.SetVelocity(new Vector(0f, 0f));
          }
          else
          {
            Vector bounce = drop.Bounce(start, end, 0.5f, 0.35f, rand, 180f);
            drop.Size *= 1.25f;
            // The push strength is the drop's speed measured in trail base sizes, times 1.5; a
            // drop moving at twice the base size pushes with 3.
            GameSession.Instance.Rat.Nudge(bounce, drop.Speed / FixedValues.TrailDropBaseSize * 1.5f);
          }
        }
        else
        {
          drop.Frame = 10u;
        }
        segment.OnHit(false);
      }
    }

    for (int i = 0; i < sticks.Count; i++)
    {
      Beam stick = sticks[i];
      if (stick.IsActive && stick.Intersects(start, end))
      {
        // span only supplies the length. direction runs from Start to End, so each spawn point
        // Start + direction * t, with t in [0, 1), lies on the stick.
        Vector span = stick.Start;
        span = span.Subtract(stick.End);
        float length = span.Length;
        // Both counts are truncated: a stick of length 10 gives 19 sparkles and (uint)12.54 = 12
        // twinkles.
        uint sparkleCount = (uint)(length * 1.9f);
        uint twinkleCount = (uint)(length * 0.66f * 1.9f);
        Vector direction = Vector.Subtract(stick.End, stick.Start);
        for (uint j = 0u; j < sparkleCount; j++)
        {
          Vector point = Vector.Add(stick.Start, Vector.Scaled(direction, (float)rand.NextDouble()));
          // These spawn through the session's spawner into the flakes pool, and each inherits the
          // stick's velocity.
          GameSession.Instance.Effects.SpawnSparkle(point.X, point.Y, stick.Velocity.X, stick.Velocity.Y);
        }
        for (uint j = 0u; j < twinkleCount; j++)
        {
          Vector point = Vector.Add(stick.Start, Vector.Scaled(direction, (float)rand.NextDouble()));
          GameSession.Instance.Effects.SpawnTwinkle(point.X, point.Y, stick.Velocity.X, stick.Velocity.Y);
        }
        // Deactivating the stick keeps it from shattering again on later calls, because the test
        // above requires IsActive.
        stick.IsActive = false;
        tracker.PlayEffect(0u, 2u, 50f, 1f);
        segment.OnHit(true);
      }
    }

    // Flakes are tested only against blocking segments; other segments leave them untouched.
    if (segment.BlocksParticles)
    {
      for (int i = 0; i < flakes.Count; i++)
      {
        Particle flake = flakes[i];
        if (flake.IsActive && flake.Intersects(start, end))
        {
          flake.Bounce(start, end, 0.5f, 1000f, rand, 45f);
          flake.Size *= 1.25f;
          segment.OnHit(false);
        }
      }
    }
  }

  /// <summary>
  /// Runs only while the rat accepts input. A drop inside the rat's contact radius takes double the
  /// rat's velocity and has its size and speed halved. GameSession.Update calls this on every
  /// update, so a drop that stays inside is halved again each time.
  /// </summary>
  public void ApplyForceField(RatController rat, IMotionTracker tracker)
  {
    if (!rat.AcceptsInput)
    {
      return;
    }
    for (int i = 0; i < drops.Count; i++)
    {
      Particle drop = drops[i];
      if (drop.IsActive && drop.IsWithin(rat.Position, RatController.ContactRadius))
      {
        drop.SetVelocity(Vector.Scaled(rat.Velocity, 2f));
        drop.Size *= 0.5f;
        drop.Speed *= 0.5f;
      }
    }
  }

  public void SpawnDust(float fromX, float fromY, float xpos, float ypos, uint frame, float glowXInc, float glowSize)
  {
    Particle dust = particles.GetNextResource();
    if (dust != null)
    {
      float randomSpeed = 1f * (float)rand.NextDouble();
      // The heading is the direction from (fromX, fromY) to (xpos, ypos), jittered by up to 10
      // either side; the speed falls in [0, 1).
      float randomAngle = Geometry.Angle(xpos - fromX, ypos - fromY) - 10f + 20f * (float)rand.NextDouble();
      float glowTime = 0.15f + 0.35f * (float)rand.NextDouble();
      // The size term is glowXInc / glowSize; for example, 0.75 / 30 gives 0.025.
      dust.SetParticle(xpos, ypos, randomAngle, randomSpeed, glowTime, glowXInc, glowXInc / glowSize,
        FixedValues.Instance.Tuning09, FixedValues.Instance.Tuning10, frame);
    }
  }

  public void SpawnSplash(float xpos, float ypos, float angle, float velocityX, float velocityY)
  {
    Particle glowFlake = flakes.GetNextResource();
    if (glowFlake != null)
    {

      // Next(0, 359) excludes its upper bound, so headings run from 0 to 358.
      float randomAngle = rand.Next(0, 359);
      // The speed comes from the angle argument, scaled to between 0.9 and 1.1 times its value;
      // angle 10 gives 9 to 11.
      float randomSpeed = angle*.9f + (angle*.2f)*(float)rand.NextDouble();
      float glowTime = 0.1f + 0.4f*(float)rand.NextDouble();
      float glowSize = 30f + 60f*(float)rand.NextDouble();
      // The inherited velocity is scaled by between 0.1 and 1 times the caller's velocity.
      float scale = 0.1f + 0.9f*(float)rand.NextDouble();
      float glowXInc = 0.75f;
      glowFlake.SetParticle(xpos, ypos, randomAngle, randomSpeed, glowTime, glowXInc, glowXInc / glowSize,
        FixedValues.Instance.Tuning11, FixedValues.Instance.Tuning12, 10u);
      glowFlake.SetVelocity(velocityX * scale, velocityY * scale);
    }
  }

  /// <summary>
  /// Takes two flakes, frame 9 and then frame 8. Each moves at a quarter of the caller's velocity,
  /// and its decay grows with angle (2.5 times and 2 times). Either flake is skipped on its own
  /// when the pool returns null.
  /// </summary>
  public void SpawnFlash(float xpos, float ypos, float angle, float velocityX, float velocityY)
  {
    Particle explodeFlake = flakes.GetNextResource();
    float size;
    float time;
    float speedX;
    float decay;
    float scale;
    if (explodeFlake != null)
    {
      size = 0f;
      time = 0f;
      speedX = 35f;
      scale = 0.35f;
      decay = angle * 2.5f;
      float glowFinalAlpha = 1.05f;
      float gibSpeed = 0.25f;
      // scale / speedX is 0.35 / 35 = 0.01; the glow flake below uses 0.5 / 30, about 0.0167.
      explodeFlake.SetParticle(xpos, ypos, size, time, 0.0f, scale, scale / speedX,
        decay, glowFinalAlpha, 9u);
      explodeFlake.SetVelocity(velocityX * gibSpeed, velocityY * gibSpeed);
    }

    Particle glowFlake = flakes.GetNextResource();
    if (glowFlake != null)
    {
      float glowTime = 0f;
      float glowSize = 0f;
      float glowSpeedX = 30f;
      float glowXInc = 0.5f;
      float glowDecay = angle*2f;
      float glowFinalAlpha = 1.03f;
      float gibSpeed = 0.25f;
      glowFlake.SetParticle(xpos, ypos, glowSize, glowTime, 0.0f, glowXInc, glowXInc / glowSpeedX,
        glowDecay, glowFinalAlpha, 8u);
      glowFlake.SetVelocity(velocityX * gibSpeed, velocityY * gibSpeed);
    }
  }

  public void SpawnRing(float xpos, float ypos, float angle, float velocityX, float velocityY)
  {
    Particle ringFlake = flakes.GetNextResource();
    if (ringFlake != null)
    {
      // Like SpawnSplash, but the life is 0.5 to 1.5 and the size is 90 to 120. glowXInc is 0.7,
      // 0.8 or 0.9, because Next(7, 10) excludes 10.
      float randomAngle = rand.Next(0, 359);
      float randomSpeed = angle * .9f + (angle * .2f) * (float)rand.NextDouble();
      float glowTime = 0.5f + 1f * (float)rand.NextDouble();
      float glowSize = 90f + 30f * (float)rand.NextDouble();
      float scale = 0.1f + 0.9f * (float)rand.NextDouble();
      float glowXInc = rand.Next(7, 10) * 0.1f;
      ringFlake.SetParticle(xpos, ypos, randomAngle, randomSpeed, glowTime, glowXInc, glowXInc / glowSize,
        FixedValues.Instance.Tuning13, FixedValues.Instance.Tuning14, 11u);
      ringFlake.SetVelocity(velocityX * scale, velocityY * scale);
    }
  }

  public void SpawnLine(Vector pos1, Vector pos2, Vector gravity)
  {
    Beam gib = sticks.GetNextResource();
    if (gib != null)
    {
      // Sticks created here are the beams that UpdateCollisions shatters into sparkles and
      // twinkles when a segment crosses them.
      gib.SetGib(pos1, pos2, gravity, gravity, 1f, 1f / 120f, FixedValues.Setting02, 1f, 1u);
    }
  }

  public void SpawnPoint(float xpos, float ypos, float angle, float speed)
  {
    Particle flake = flakes.GetNextResource();
    if (flake != null)
    {
      flake.SetSimpleParticle(xpos, ypos, angle, speed, 1f, 1f / 120f, FixedValues.Setting03, 1f, 0u);
    }
  }

  public void SpawnStreak(Vector pos1, Vector pos2, Vector gravity, float livelyNess)
  {
    Beam gib = lines.GetNextResource();
    if (gib != null)
    {
      // Size is 0.325 to 0.5 before scaling, so a livelyNess of 2 gives 0.65 to 1.
      float size = 0.325f + 0.175f * (float)rand.NextDouble();
      size *= livelyNess;
      gib.SetGib(pos1, pos2, gravity, gravity, size, 1f / 180f, FixedValues.Setting02, 1f, 1u);
    }
  }

  public void SpawnHeavyStreak(Vector pos1, Vector pos2, Vector gravity, float livelyNess)
  {
    Beam gib = lines.GetNextResource();
    if (gib != null)
    {
      // Heavy streaks are 0.3 to 0.75 times livelyNess, with a smaller 1/320 term, 0.99 instead of
      // 1, and frame 6.
      float size = 0.3f + 0.45000002f * (float)rand.NextDouble();
      size *= livelyNess;
      gib.SetGib(pos1, pos2, gravity, gravity, size, 1f / 320f, FixedValues.Setting06, 0.99f, 6u);
    }
  }

  /// <summary>
  /// Used by UpdateCollisions for shattered sticks. A sparkle takes any heading, a speed of 0 to 2,
  /// a life of 0.1 to 0.3 and the inherited velocity scaled by 0.1 to 1.
  /// </summary>
  public void SpawnSparkle(float xpos, float ypos, float velocityX, float velocityY)
  {
    Particle losePart = flakes.GetNextResource();
    if (losePart != null)
    {
      float randomAngle = rand.Next(0, 359);
      float randomSpeed = 0f + 2f * (float)rand.NextDouble();
      float glowTime = 0.1f + 0.2f * (float)rand.NextDouble();
      float glowSize = 90f + 90f * (float)rand.NextDouble();
      float scale = 0.1f + 0.9f * (float)rand.NextDouble();
      float glowXInc = 0.75f;
      losePart.SetParticle(xpos, ypos, randomAngle, randomSpeed, glowTime, glowXInc, glowXInc / glowSize,
        FixedValues.Instance.Tuning15, FixedValues.Instance.Tuning16, 10u);
      losePart.SetVelocity(velocityX * scale, velocityY * scale);
    }
  }

  /// <summary>
  /// A twinkle keeps the full inherited velocity, with a fixed speed of 0.05, a life of 0.01 to
  /// 0.06 and a glowXInc of 0.2, 0.3 or 0.4.
  /// </summary>
  public void SpawnTwinkle(float xpos, float ypos, float velocityX, float velocityY)
  {
    Particle losePart = flakes.GetNextResource();
    if (losePart != null)
    {
      float randomAngle = rand.Next(0, 359);
      float randomSpeed = 0.05f;
      float glowTime = 0.01f + 0.05f * (float)rand.NextDouble();
      float glowSize = 150f + 30f * (float)rand.NextDouble();
      float scale = 1f;
      float glowXInc = rand.Next(2, 5) * 0.1f;
      losePart.SetParticle(xpos, ypos, randomAngle, randomSpeed, glowTime, glowXInc, glowXInc / glowSize,
        FixedValues.Instance.Tuning17, FixedValues.Instance.Tuning18, 11u);
      losePart.SetVelocity(velocityX * scale, velocityY * scale);
    }
  }
}
