/*
 * Registry keyed by uint id. It holds loaded effects and named music sources, with counts and
 * membership checks for each, and it also tracks motion as an IMotionTracker and can be disposed.
 */
using System;

internal interface IResourceRegistry : IMotionTracker, IDisposable
{
    uint EffectCount { get; }

    bool Contains(uint id);

    void Remove(uint id);

    void LoadEffect(uint id, string name);

    uint SourceCount { get; }

    bool HasMusicSource(uint id);

    void ClearMusicSource(uint id);

    void SetMusicSource(uint id, string name);

    void Clear();

    void Flush();

    void Refresh();

    void TickMusic();

    void PlayLoop(uint id, uint targetId, float x, float y);
}
