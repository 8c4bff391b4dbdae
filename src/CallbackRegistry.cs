/*
 * Keeps three registries keyed by id: callbacks that load into the game clock, texts loaded into
 * the platform host as effects, and texts set as its music sources. Enqueue, Post and PostNow add
 * or replace an entry, first unloading the old one from its target when the id is already taken.
 * TryDequeue reapplies the first entry its target does not report as present, and Flush repeats
 * that until none is left. An entry that still fails after being applied is logged and dropped,
 * which stops Flush from retrying it forever.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Keeps staty handlers
/// </summary>
internal class CallbackRegistry : IEventQueue
{
    /// <summary>
    /// Clean up
    /// </summary>
    public void Initialize()
    {
        // Only new, empty maps are made here; nothing already loaded into the clock or host is
        // unloaded.
        this.handlers = new Dictionary<uint, ItemCallback>();
        this.dataTexts = new Dictionary<uint, string>();
        this.labelTexts = new Dictionary<uint, string>();
    }

    /// <summary>
    /// Add polling handler
    /// </summary>
    public void Enqueue(uint id, ItemCallback callback, bool loadNow)
    {
        if (this.handlers.Keys.Contains(id))
        {
            // The old load is dropped from the clock before the new callback takes the slot, so a
            // later reload starts from an unloaded id.
            GameEngine.Instance.Clock.Unload(id);
            this.handlers[id] = callback;
        }
        else
        {
            this.handlers.Add(id, callback);
        }

        if (loadNow)
        {
            // With loadNow false the entry waits for TryDequeue or Flush.
            ReloadHandler(id);
        }
    }

    /// <summary>
    /// Add polling text
    /// </summary>
    public void Enqueue(uint id, string path, bool loadNow)
    {
        Enqueue(id, path, false, false, loadNow);
    }

    /// <summary>
    /// Add polling text (2)
    /// </summary>
    public void Enqueue(uint id, string path, bool optionA, bool optionB, bool loadNow)
    {
        // The loader is made even when loadNow is false; its LoadInto method becomes the stored
        // callback.
        var loader = new SpriteLoader(path, optionA, optionB);

        if (this.handlers.Keys.Contains(id))
        {
            GameEngine.Instance.Clock.Unload(id);
            this.handlers[id] = new ItemCallback(loader.LoadInto);
        }
        else
        {
            this.handlers.Add(id, new ItemCallback(loader.LoadInto));
        }

        if (loadNow)
        {
            ReloadHandler(id);
        }
    }

    /// <summary>
    /// Add network data recive text
    /// </summary>
    public void Post(uint id, string text, bool loadNow = false)
    {
        if (dataTexts.Keys.Contains(id))
        {
            // Removing the current effect first lets TryDequeue see the id as missing and load the
            // new text.
            GameEngine.Instance.PlatformHost.Remove(id);
            dataTexts[id] = text;
        }
        else
        {
            dataTexts.Add(id, text);
        }

        if (loadNow)
        {
            ReloadData(id);
        }
    }

    /// <summary>
    /// Add network sending confirmed text
    /// </summary>
    public void PostNow(uint id, string text)
    {
        if (labelTexts.Keys.Contains(id))
        {
            // Clearing the old music source makes the replaced text get applied on the next
            // TryDequeue.
            GameEngine.Instance.PlatformHost.ClearMusicSource(id);
            labelTexts[id] = text;
        }
        else
        {
            labelTexts.Add(id, text);
        }
    }

    /// <summary>
    /// Count of all staty items
    /// </summary>
    public uint PendingCount
    {
        get
        {
            // Counts registered entries, loaded or not; two callbacks, one data text and no label
            // texts give 3.
            return (uint)(handlers.Count + dataTexts.Count + labelTexts.Count);
        }
    }

    /// <summary>
    /// Count of all confirmed items
    /// </summary>
    public uint TickCount
    {
        get
        {
            // Counts only entries whose target reports them loaded, so it equals PendingCount once
            // a Flush has finished.
            uint count = 0;

            foreach (var key in handlers.Keys)
            {
                if (GameEngine.Instance.Clock.IsVisited(key))
                {
                    count++;
                }
            }

            foreach (var key in dataTexts.Keys)
            {
                if (GameEngine.Instance.PlatformHost.Contains(key))
                {
                    count++;
                }
            }

            foreach (var key in labelTexts.Keys)
            {
                if (GameEngine.Instance.PlatformHost.HasMusicSource(key))
                {
                    count++;
                }
            }

            return count;
        }
    }

    /// <summary>
    /// Reconfirm loop
    /// </summary>
    public bool TryDequeue()
    {
        // Each loop returns right after one reload because a reload can remove the key, and going
        // on enumerating a changed Dictionary throws InvalidOperationException.
        foreach (var key in handlers.Keys)
        {
            if (!GameEngine.Instance.Clock.IsVisited(key))
            {
                ReloadHandler(key);
                return true;
            }
        }

        foreach (var key in dataTexts.Keys)
        {
            if (!GameEngine.Instance.PlatformHost.Contains(key))
            {
                ReloadData(key);
                return true;
            }
        }

        foreach (var key in labelTexts.Keys)
        {
            if (!GameEngine.Instance.PlatformHost.HasMusicSource(key))
            {
                ReloadLabel(key);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Full synchronize
    /// </summary>
    public void Flush()
    {
        // The body is empty; each call to TryDequeue handles one entry.
        do
        {
        } while (TryDequeue());
    }

    /// <summary>
    /// Reconfirm polling item
    /// </summary>
    private void ReloadHandler(uint id)
    {
        // The callback gets the id and the clock and has to load itself into the clock; the check
        // below verifies that.
        handlers[id](id, GameEngine.Instance.Clock);

        if (!GameEngine.Instance.Clock.IsVisited(id))
        {
            Logger.Instance.LogWarning(StringTable.Get(3862) + id + StringTable.Get(3852));
            // Dropping the entry keeps the next TryDequeue from picking the same failing id again.
            handlers.Remove(id);
        }
    }

    /// <summary>
    /// Reconfirm network data item
    /// </summary>
    private void ReloadData(uint id)
    {
        GameEngine.Instance.PlatformHost.LoadEffect(id, dataTexts[id]);

        if (!GameEngine.Instance.PlatformHost.Contains(id))
        {
            Logger.Instance.LogWarning(StringTable.Get(3887) + id + StringTable.Get(3929));
            dataTexts.Remove(id);
        }
    }

    /// <summary>
    /// Reconfirm network send item
    /// </summary>
    private void ReloadLabel(uint id)
    {
        GameEngine.Instance.PlatformHost.SetMusicSource(id, labelTexts[id]);

        if (!GameEngine.Instance.PlatformHost.HasMusicSource(id))
        {
            Logger.Instance.LogWarning(StringTable.Get(3918) + id + StringTable.Get(3929));
            labelTexts.Remove(id);
        }
    }

    /// <summary>
    /// Set at declaration so the class works even before Initialize runs.
    /// </summary>
    private Dictionary<uint, ItemCallback> handlers = new Dictionary<uint, ItemCallback>();

    private Dictionary<uint, string> dataTexts = new Dictionary<uint, string>();

    private Dictionary<uint, string> labelTexts = new Dictionary<uint, string>();
}
