/*
 * Preallocated pool of effects created once at construction. GetNextResource scans round-robin,
 * starting just after the last item handed out, for one whose IsActive is false, and the caller
 * arms it (Beam.SetGib and Particle.SetParticle set it active). Update and Draw visit only active
 * items; items switch themselves off when they fade, which returns them to the pool.
 */
using System.Collections.Generic;

// A fixed set of reusable effects; GetNextResource hands out an idle one (null when all are busy).
internal class ObjectPool<T> where T : class, IPoolItem, new()
{
    private string name;
    private List<T> items;
    private int next;

    public ObjectPool(string name, int capacity)
    {
        this.name = name;
        items = new List<T>(capacity);
        for (int i = 0; i < capacity; i++)
        {
            items.Add(new T());
        }
    }

    public int Count
    {
        get { return items.Count; }
    }

    public T this[int index]
    {
        get { return items[index]; }
    }

    public bool HasActive
    {
        get
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].IsActive)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public T GetNextResource()
    {
        for (int i = 0; i < items.Count; i++)
        {
            // Starting at next spreads reuse over the pool; with capacity 4 and next 3 the order
            // checked is 3, 0, 1, 2.
            int index = (next + i) % items.Count;
            if (!items[index].IsActive)
            {
                next = (index + 1) % items.Count;
                return items[index];
            }
        }
        // Every item busy: no item is created or taken over, so callers get null.
        return null;
    }

    public void Reset()
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].IsActive = false;
        }
        // Searching starts again at the first item.
        next = 0;
    }

    // One frame: every live item moves (and the scroll shifts it).
    public void Update(float scrollX = 0f, float scrollY = 0f)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].IsActive)
            {
                items[i].Update(scrollX, scrollY);
            }
        }
    }

    public void Draw(IMeshWriter writer, float originX, float originY, float alpha = 1f)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].IsActive)
            {
                items[i].Draw(writer, originX, originY, alpha);
            }
        }
    }

    // Draws the live items into batch (begun on sheet/layer) and hands it to target.
    public void Draw(SpriteBatch batch, ISpriteBatch target, float originX, float originY, uint sheet, Alignment layer, float alpha)
    {
        batch.Begin(sheet, layer);
        Draw(batch, originX, originY, alpha);
        batch.End(target);
    }
}
