using System;

internal interface IResourceRegistry : IMotionTracker, IDisposable
{
    uint EffectCount { get; }

    bool Contains(uint id);

    void Remove(uint id);

    void Rename(uint id, string name);

    uint SourceCount { get; }

    bool Release(uint id);

    void Reload(uint id);

    void Relabel(uint id, string label);

    void Clear();

    void Flush();

    void Refresh();

    void Shutdown();

    void PlayLoop(uint id, uint targetId, float x, float y);
}
