// Stands in for Mono.Android's Android.Media: SoundPool and MediaPlayer keeping ids, volumes, rates, looping and play state without sound.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Android.Content.Res;

namespace Android.Media
{
    public enum Stream
    {
        Music = 3
    }

    public class SoundPool : Java.Lang.Object
    {
        public class PlayingStream
        {
            public string Name;
            public int SoundId;
            public float LeftVolume;
            public float RightVolume;
            public int Loop;
            public float Rate;
            internal long StartedAt;
        }

        class Sound
        {
            public string Name;
            public long DurationMilliseconds;
        }

        static readonly Stopwatch clock = Stopwatch.StartNew();

        readonly int maxStreams;
        readonly Dictionary<int, Sound> sounds = new Dictionary<int, Sound>();
        readonly Dictionary<int, PlayingStream> streams = new Dictionary<int, PlayingStream>();
        readonly List<int> streamOrder = new List<int>();
        int nextSoundId = 1;
        int nextStreamId = 1;

        public SoundPool(int maxStreams, Stream streamType, int srcQuality)
        {
            this.maxStreams = maxStreams;
        }

        // Loads a sound from an asset; returns its sound id.
        public int Load(AssetFileDescriptor afd, int priority)
        {
            // Android loads the sound in the background, and Play returns 0 until it is ready;
            // here the id can be played at once, and only the WAVE header is read, for the length.
            lock (sounds)
            {
                Sound sound = new Sound();
                sound.Name = System.IO.Path.GetFileName(afd.FileDescriptor.Path);
                sound.DurationMilliseconds = WaveDurationMilliseconds(afd.FileDescriptor.Path, afd.StartOffset, afd.Length);
                int soundId = nextSoundId++;
                sounds[soundId] = sound;
                return soundId;
            }
        }

        public bool Unload(int soundID)
        {
            lock (sounds)
            {
                return sounds.Remove(soundID);
            }
        }

        // Starts a sound; returns its stream id, 0 when the sound isn't loaded. loop: -1 forever, n = n more times.
        public int Play(int soundID, float leftVolume, float rightVolume, int priority, int loop, float rate)
        {
            lock (sounds)
            {
                Sound sound;
                if (!sounds.TryGetValue(soundID, out sound))
                    return 0;
                ForgetFinishedStreams();
                // Priority is ignored here; Android stops the lowest-priority stream, taking the
                // oldest only among equals, and refuses a new stream whose priority is below them
                // all.
                if (streamOrder.Count >= maxStreams)
                {
                    // the pool is full: the oldest stream makes room, as Android's does
                    streams.Remove(streamOrder[0]);
                    streamOrder.RemoveAt(0);
                }
                int streamID = nextStreamId++;
                PlayingStream stream = new PlayingStream();
                stream.Name = sound.Name;
                stream.SoundId = soundID;
                stream.LeftVolume = leftVolume;
                stream.RightVolume = rightVolume;
                stream.Loop = loop;
                // Android limits rate to 0.5–2.0; here any value is kept, and a rate of 0 or less
                // keeps the stream from ending by itself.
                stream.Rate = rate;
                stream.StartedAt = clock.ElapsedMilliseconds;
                streams[streamID] = stream;
                streamOrder.Add(streamID);
                Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[sound] start {0}{1} volume {2:0.##}/{3:0.##} rate {4:0.##}", sound.Name, loop != 0 ? " (looping)" : "", leftVolume, rightVolume, rate));
                return streamID;
            }
        }

        public void Stop(int streamID)
        {
            lock (sounds)
            {
                PlayingStream stream = GetStream(streamID);
                if (stream == null)
                    return;
                streams.Remove(streamID);
                streamOrder.Remove(streamID);
                Sound sound;
                Console.WriteLine("[sound] stop " + (sounds.TryGetValue(stream.SoundId, out sound) ? sound.Name : "sound " + stream.SoundId));
            }
        }

        public void SetVolume(int streamID, float leftVolume, float rightVolume)
        {
            lock (sounds)
            {
                PlayingStream stream = GetStream(streamID);
                if (stream != null)
                {
                    stream.LeftVolume = leftVolume;
                    stream.RightVolume = rightVolume;
                }
            }
        }

        public void SetRate(int streamID, float rate)
        {
            lock (sounds)
            {
                PlayingStream stream = GetStream(streamID);
                if (stream != null)
                    stream.Rate = rate;
            }
        }

        // The streams playing now, oldest first.
        public PlayingStream[] Streams
        {
            get
            {
                lock (sounds)
                {
                    ForgetFinishedStreams();
                    return streamOrder.ConvertAll(id => streams[id]).ToArray();
                }
            }
        }

        // The stream as it plays now, or null once it finished, was stopped or made room for a newer one.
        public PlayingStream GetStream(int streamID)
        {
            lock (sounds)
            {
                ForgetFinishedStreams();
                PlayingStream stream;
                streams.TryGetValue(streamID, out stream);
                return stream;
            }
        }

        // A stream that isn't looping forever ends by itself after its sound has played (loop + 1) times at its rate.
        void ForgetFinishedStreams()
        {
            // Android ends a stream when its sound finishes playing; here the end is reckoned from
            // the clock. For example, a 400 ms sound with loop 1 at rate 2 is dropped after 400 ×
            // 2 / 2 = 400 ms, and a sound of unknown length never ends.
            for (int i = streamOrder.Count - 1; i >= 0; i--)
            {
                PlayingStream stream = streams[streamOrder[i]];
                Sound sound;
                if (stream.Loop < 0 || stream.Rate <= 0f || !sounds.TryGetValue(stream.SoundId, out sound) || sound.DurationMilliseconds <= 0)
                    continue;
                if (clock.ElapsedMilliseconds - stream.StartedAt >= sound.DurationMilliseconds * (stream.Loop + 1) / stream.Rate)
                {
                    streams.Remove(streamOrder[i]);
                    streamOrder.RemoveAt(i);
                }
            }
        }

        // Length of a RIFF/WAVE sound: its data chunk size over the byte rate in its fmt chunk; 0 when unknown.
        static long WaveDurationMilliseconds(string path, long offset, long length)
        {
            using (FileStream file = File.OpenRead(path))
            using (BinaryReader reader = new BinaryReader(file, System.Text.Encoding.ASCII))
            {
                file.Seek(offset, SeekOrigin.Begin);
                if (length < 12 || new string(reader.ReadChars(4)) != "RIFF")
                    return 0;
                reader.ReadInt32();
                if (new string(reader.ReadChars(4)) != "WAVE")
                    return 0;
                long byteRate = 0;
                while (file.Position + 8 <= offset + length)
                {
                    string chunk = new string(reader.ReadChars(4));
                    long size = reader.ReadUInt32();
                    long next = file.Position + size + (size & 1);
                    if (chunk == "fmt " && size >= 12)
                    {
                        reader.ReadInt32();
                        reader.ReadInt32();
                        byteRate = reader.ReadUInt32();
                    }
                    else if (chunk == "data")
                        return byteRate > 0 ? size * 1000 / byteRate : 0;
                    file.Seek(next, SeekOrigin.Begin);
                }
                return 0;
            }
        }

        public void Release()
        {
            Dispose(true);
        }

        protected override void Dispose(bool disposing)
        {
            streams.Clear();
            streamOrder.Clear();
            sounds.Clear();
        }
    }

    public class MediaPlayer : Java.Lang.Object
    {
        enum State { Idle, Initialized, Prepared, Started, Paused, Stopped, Released, Error }

        State state = State.Idle;
        string name;
        int duration;
        readonly Stopwatch clock = new Stopwatch();

        public MediaPlayer()
        {
        }

        public bool Looping { get; set; }

        public float LeftVolume { get; private set; } = 1f;

        public float RightVolume { get; private set; } = 1f;

        /// <summary>
        /// Android moves a non-looping player that reaches its end to PlaybackCompleted, where
        /// IsPlaying is false; this stub has no such state, so IsPlaying stays true while
        /// CurrentPosition stops at Duration.
        /// </summary>
        public bool IsPlaying
        {
            get { return state == State.Started; }
        }

        // Length of the track in milliseconds (worked out from the MP3's first frame header), 0 when unknown.
        public int Duration
        {
            // Android reports -1 for an unknown length; this stub reports 0.
            get { return duration; }
        }

        // Where playback is, in milliseconds.
        public int CurrentPosition
        {
            get
            {
                long position = clock.ElapsedMilliseconds;
                if (duration > 0)
                    position = Looping ? position % duration : Math.Min(position, duration);
                return (int)position;
            }
        }

        // Android throws for setup calls made in the wrong state...
        void Require(bool allowed, string call)
        {
            if (!allowed)
                throw new Java.Lang.IllegalStateException("MediaPlayer." + call + " called in state " + state);
        }

        // ...and moves the player to its Error state for playback calls made in the wrong state.
        bool Allowed(bool allowed)
        {
            if (!allowed)
                state = State.Error;
            return allowed;
        }

        public void SetDataSource(Java.IO.FileDescriptor fd, long offset, long length)
        {
            Require(state == State.Idle, "SetDataSource");
            name = System.IO.Path.GetFileName(fd.Path);
            duration = Mp3DurationMilliseconds(fd.Path, offset, length);
            state = State.Initialized;
        }

        public void Prepare()
        {
            Require(state == State.Initialized || state == State.Stopped, "Prepare");
            clock.Reset();
            state = State.Prepared;
        }

        public void Start()
        {
            if (!Allowed(state == State.Prepared || state == State.Paused || state == State.Started))
                return;
            if (state == State.Started)
                return;
            clock.Start();
            state = State.Started;
            Console.WriteLine("[music] start " + name + (Looping ? " (looping)" : ""));
        }

        public void Pause()
        {
            if (!Allowed(state == State.Started || state == State.Paused))
                return;
            if (state == State.Paused)
                return;
            clock.Stop();
            state = State.Paused;
            Console.WriteLine("[music] pause " + name);
        }

        public void Stop()
        {
            if (!Allowed(state == State.Prepared || state == State.Started || state == State.Paused || state == State.Stopped))
                return;
            bool wasSounding = state == State.Started;
            clock.Reset();
            state = State.Stopped;
            if (wasSounding)
                Console.WriteLine("[music] stop " + name);
        }

        public void SetVolume(float leftVolume, float rightVolume)
        {
            LeftVolume = leftVolume;
            RightVolume = rightVolume;
        }

        public void Reset()
        {
            if (state == State.Started)
                Console.WriteLine("[music] stop " + name);
            clock.Reset();
            name = null;
            duration = 0;
            state = State.Idle;
        }

        public void Release()
        {
            if (state == State.Started)
                Console.WriteLine("[music] stop " + name);
            clock.Reset();
            state = State.Released;
        }

        static readonly int[] Mpeg1Layer3Kbps = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 0 };
        static readonly int[] Mpeg2Layer3Kbps = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160, 0 };

        // A constant-bitrate MP3 lasts (audio bytes * 8 / bitrate); the bitrate is read from the first frame header.
        static int Mp3DurationMilliseconds(string path, long offset, long length)
        {
            // Android decodes the track for its length; here a constant bitrate is assumed. For
            // example, 1,600,000 bytes from the first frame at 128 kbps give 1,600,000 × 8 / 128 =
            // 100,000 ms.
            byte[] data;
            using (FileStream file = File.OpenRead(path))
            {
                file.Seek(offset, SeekOrigin.Begin);
                data = new byte[(int)Math.Min(length, 64 * 1024)];
                int read = 0;
                while (read < data.Length)
                {
                    int n = file.Read(data, read, data.Length - read);
                    if (n <= 0)
                        break;
                    read += n;
                }
                Array.Resize(ref data, read);
            }
            int start = 0;
            if (data.Length >= 10 && data[0] == 'I' && data[1] == 'D' && data[2] == '3')
                start = 10 + ((data[6] & 0x7f) << 21 | (data[7] & 0x7f) << 14 | (data[8] & 0x7f) << 7 | (data[9] & 0x7f));
            for (int i = start; i + 3 < data.Length; i++)
            {
                if (data[i] != 0xff || (data[i + 1] & 0xe0) != 0xe0)
                    continue;
                int version = (data[i + 1] >> 3) & 3;
                int layer = (data[i + 1] >> 1) & 3;
                if (layer != 1 || version == 1)
                    continue;
                int kbps = (version == 3 ? Mpeg1Layer3Kbps : Mpeg2Layer3Kbps)[data[i + 2] >> 4];
                if (kbps == 0)
                    continue;
                return (int)((length - i) * 8 / kbps);
            }
            return 0;
        }
    }
}
