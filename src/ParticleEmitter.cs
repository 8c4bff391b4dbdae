/*
 * Keeps two fixed-size particle pools, sparks and dust, and spawns, advances and draws them
 * through one shared sprite batch. Callers spawn particles with SpawnDust or SpawnDebris, call
 * UpdateParticles each frame, and draw each pool with an alpha factor. When a pool has no free
 * particle, the spawn is skipped.
 */
using System;

internal class ParticleEmitter {
    private const int SparkCapacity = 250;
    private const int DustCapacity = 350;
    private ObjectPool<Particle> sparks = new ObjectPool<Particle>(StringTable.Get(3099), SparkCapacity);
    private ObjectPool<Particle> dust = new ObjectPool<Particle>(StringTable.Get(3080), DustCapacity);
    private Random random = new Random();
    /// <summary>
    /// The batch is sized to the larger pool, 350, so either pool fits in it.
    /// </summary>
    private SpriteBatch batch = new SpriteBatch(StringTable.Get(3111), (uint)Math.Max(SparkCapacity, DustCapacity), true);
    public void ClearParticles(bool clearDust) {
        if (clearDust) {
            dust.Reset();
        }
        sparks.Reset();
    }
    public void UpdateParticles() {
        dust.Update();
        sparks.Update();
    }
    public void DrawDust(ISpriteBatch target, float alpha) {
        dust.Draw(batch, target, 0f, 0f, 7u, Alignment.BlendSrc1Src, alpha);
    }
    public void DrawSparks(ISpriteBatch target, float alpha) {
        sparks.Draw(batch, target, 0f, 0f, 7u, Alignment.BlendSrc1Src, alpha);
    }
    public void SpawnDust(float x, float y, float width, float height) {
        Particle particle = dust.GetNextResource();
        if (particle != null) {
            x += width * 0.5f;
            y = y + height * (float)random.NextDouble();
            // Speed ranges from 0.00075 to 0.003 of the viewport width; for a width of 800 that is
            // 0.6 to 2.4.
            float speed = GameEngine.Instance.Game.Bounds.Width * 0.006f * (0.125f + 0.375f * (float)random.NextDouble());
            float scale = 0.65f + 0.25f * (float)random.NextDouble();
            if (random.Next() % 2 == 0) {
                // On a coin flip, a particle moves left and starts 12 left of the centre;
                // otherwise it moves right and starts 1 right of the centre.
                x -= 12f;
                speed *= -1f;
            } else {
                x += 1f;
            }
            float alpha = 0.5f;
            float size = (0.3f + 0.2f * (float)random.NextDouble()) * scale;
            float irPerMs = alpha / 500f;
            float life = 6f + 8f * (float)random.NextDouble();
            particle.Spawn(x, y, speed, 0f, size, irPerMs, life, 1.0015f, 4u);
        }
    }
    public void SpawnDebris(float ax, float ay, float rw, float rh, float power) {
        Particle particle = sparks.GetNextResource();
        if (particle != null) {
            // Only the middle 1/3.5 of the area's height is kept: for rh 35, the band is 10 tall
            // and starts 12.5 below ay.
            ay = ay + (rh - rh / 3.5f) / 2f;
            rh /= 3.5f;
            float offsetX = (float)random.NextDouble() * rw;
            float offsetY = (float)random.NextDouble() * rh;
            ax += offsetX;
            ay += offsetY;
            float speed = 0.125f + 0.375f * (float)random.NextDouble();
            // With zero width the direction is a coin flip; otherwise particles in the left half
            // move left and those in the right half move right.
            if (rw == 0f) {
                if (random.NextDouble() < 0.5) {
                    speed = 0f - speed;
                }
            } else if (offsetX < rw / 2f) {
                speed = 0f - speed;
            }
            float alpha = 0.5f;
            float size = (0.2f + 0.3f * (float)random.NextDouble()) * power;
            float irPerMs = alpha / 150f;
            // Debris from a zero-width area is drawn at 0.35 of the computed size.
            if (rw == 0f) {
                size *= 0.35f;
            }
            float life = 3f + 5f * (float)random.NextDouble();
            particle.Spawn(ax, ay, speed, 0f, size, irPerMs, life, 1.0015f, 4u);
        }
    }
}
