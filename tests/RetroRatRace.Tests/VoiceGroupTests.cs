using System.Collections.Generic;
using Xunit;

// The looping sound group behind IMotionTracker.SetEase: scheduled each frame, started once, followed, stopped when no longer asked for.
public class VoiceGroupTests
{
    class RecordingVoice : VoiceBase<SoundEffect>
    {
        public int Stops;
        public float LastVolume = -1f;
        public float LastRate = -1f;

        public override void Play(SoundEffect keAudio, float rgVolume, float rgRate, bool opLoop)
        {
        }

        public override void Stop()
        {
            Stops++;
        }

        public override float Volume
        {
            set { LastVolume = value; }
        }

        public override float PlaybackRate
        {
            set { LastRate = value; }
        }
    }

    class LoopRecorder : IResourceRegistry
    {
        public List<string> Loops = new List<string>();

        public void PlayLoop(uint id, uint targetId, float x, float y) { Loops.Add(System.FormattableString.Invariant($"{id}:{targetId}:{x}:{y}")); }

        public uint EffectCount { get { return 0; } }
        public bool Contains(uint id) { return false; }
        public void Remove(uint id) { }
        public void Rename(uint id, string name) { }
        public uint SourceCount { get { return 0; } }
        public bool Release(uint id) { return false; }
        public void Reload(uint id) { }
        public void Relabel(uint id, string label) { }
        public void Clear() { }
        public void Flush() { }
        public void Refresh() { }
        public void Shutdown() { }
        public void Dispose() { }
        public float DefaultEffectsVolume() { return 0f; }
        public float EffectsVolume { get; set; }
        public void PlayEffect(uint id, uint target, float value, float weight = 1f) { }
        public void SetMotionCurve(uint id, uint target, float start, float end, float duration, float weight = 1f) { }
        public void SetEase(uint id, uint target, float value, float weight = 1f) { }
        public void SetEaseCurve(uint id, uint target, float start, float end, float duration, float weight = 1f) { }
        public float DefaultMusicVolume() { return 0f; }
        public float MusicVolume { get; set; }
        public void SetTarget(uint id, float x, float y, bool immediate) { }
        public bool IsMoving(uint id) { return false; }
        public float MusicDuration { get { return 0f; } }
        public float MusicPosition { get { return 0f; } }
        public float MusicPlaybackRate { set { } }
        public float PrimaryMusicLevel { get { return 0f; } }
        public float SecondaryMusicLevel { get { return 0f; } }
    }

    [Fact]
    public void AScheduledSoundStartsLoopingOnceThenFollowsVolumeAndRate()
    {
        VoiceGroup<RecordingVoice, SoundEffect> group = new VoiceGroup<RecordingVoice, SoundEffect>();
        RecordingVoice voice = new RecordingVoice();
        LoopRecorder owner = new LoopRecorder();

        group.Schedule(1u, 50f, 0.5f);
        group.Update(voice, 0.8f, owner, 3u);
        group.Schedule(1u, 25f, 0.75f);
        group.Update(voice, 0.8f, owner, 3u);

        Assert.Equal(new[] { "3:1:40:0.5" }, owner.Loops);
        Assert.Equal(20f, voice.LastVolume);
        Assert.Equal(0.75f, voice.LastRate);
        Assert.Equal(0, voice.Stops);
    }

    [Fact]
    public void TheLoudestRequestOfAFrameWins()
    {
        VoiceGroup<RecordingVoice, SoundEffect> group = new VoiceGroup<RecordingVoice, SoundEffect>();
        LoopRecorder owner = new LoopRecorder();

        group.Schedule(1u, 30f, 1f);
        group.Schedule(2u, 60f, 2f);
        group.Schedule(1u, 10f, 1f);
        group.Update(new RecordingVoice(), 1f, owner, 0u);

        Assert.Equal(new[] { "0:2:60:2" }, owner.Loops);
    }

    [Fact]
    public void ASoundNoLongerScheduledStops()
    {
        VoiceGroup<RecordingVoice, SoundEffect> group = new VoiceGroup<RecordingVoice, SoundEffect>();
        RecordingVoice voice = new RecordingVoice();
        LoopRecorder owner = new LoopRecorder();

        group.Schedule(1u, 50f, 1f);
        group.Update(voice, 1f, owner, 0u);
        group.Update(voice, 1f, owner, 0u);
        group.Update(voice, 1f, owner, 0u);

        Assert.Equal(1, voice.Stops);
        group.Schedule(1u, 50f, 1f);
        group.Update(voice, 1f, owner, 0u);
        Assert.Equal(2, owner.Loops.Count);
    }

    [Fact]
    public void ASoundAtZeroEffectsVolumeDoesNotStart()
    {
        VoiceGroup<RecordingVoice, SoundEffect> group = new VoiceGroup<RecordingVoice, SoundEffect>();
        LoopRecorder owner = new LoopRecorder();

        group.Schedule(1u, 50f, 1f);
        group.Update(new RecordingVoice(), 0f, owner, 0u);

        Assert.Empty(owner.Loops);
    }
}
