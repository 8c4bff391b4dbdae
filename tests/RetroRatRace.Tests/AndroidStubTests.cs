using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Gms.Ads;
using Android.Media;
using Android.Views;
using Android.Views.InputMethods;
using OpenTK.Graphics.ES11;
using OpenTK.Platform.Android;
using Xunit;

// The Android/OpenTK/Ads stand-ins in stubs/Android behave as the design says.
public class AndroidStubTests
{
    static string WriteSilentWave(int milliseconds)
    {
        string path = Path.Combine(Path.GetTempPath(), "rrr-stub-" + Guid.NewGuid().ToString("N") + ".wav");
        int byteRate = 8000 * 2;
        int dataSize = byteRate * milliseconds / 1000;
        using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
        {
            writer.Write("RIFF".ToCharArray());
            writer.Write(36 + dataSize);
            writer.Write("WAVE".ToCharArray());
            writer.Write("fmt ".ToCharArray());
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)1);
            writer.Write(8000);
            writer.Write(byteRate);
            writer.Write((short)2);
            writer.Write((short)16);
            writer.Write("data".ToCharArray());
            writer.Write(dataSize);
            writer.Write(new byte[dataSize]);
        }
        return path;
    }

    static AssetFileDescriptor Descriptor(string path)
    {
        return new AssetFileDescriptor(new Java.IO.FileDescriptor(path), 0, new FileInfo(path).Length);
    }

    [Fact]
    public void SoundPoolKeepsVolumeRateAndLoopOfAPlayingStream()
    {
        SoundPool pool = new SoundPool(4, Android.Media.Stream.Music, 0);
        int sound = pool.Load(Descriptor(WriteSilentWave(1000)), 1);

        int stream = pool.Play(sound, 0.5f, 0.5f, 0, -1, 1f);
        pool.SetVolume(stream, 0.25f, 0.75f);
        pool.SetRate(stream, 1.5f);

        Assert.NotEqual(0, stream);
        Assert.Equal(0.25f, pool.GetStream(stream).LeftVolume);
        Assert.Equal(0.75f, pool.GetStream(stream).RightVolume);
        Assert.Equal(1.5f, pool.GetStream(stream).Rate);
        Assert.Equal(-1, pool.GetStream(stream).Loop);

        pool.Stop(stream);
        Assert.Null(pool.GetStream(stream));
    }

    [Fact]
    public void SoundPoolPlaysNothingForASoundNotLoaded()
    {
        SoundPool pool = new SoundPool(4, Android.Media.Stream.Music, 0);
        int sound = pool.Load(Descriptor(WriteSilentWave(100)), 1);
        pool.Unload(sound);

        Assert.Equal(0, pool.Play(sound, 1f, 1f, 0, 0, 1f));
    }

    [Fact]
    public void SoundPoolMakesRoomByDroppingTheOldestStream()
    {
        SoundPool pool = new SoundPool(2, Android.Media.Stream.Music, 0);
        int sound = pool.Load(Descriptor(WriteSilentWave(1000)), 1);

        int first = pool.Play(sound, 1f, 1f, 0, -1, 1f);
        int second = pool.Play(sound, 1f, 1f, 0, -1, 1f);
        int third = pool.Play(sound, 1f, 1f, 0, -1, 1f);

        Assert.Null(pool.GetStream(first));
        Assert.NotNull(pool.GetStream(second));
        Assert.NotNull(pool.GetStream(third));
    }

    [Fact]
    public void AOneShotSoundEndsByItselfAfterItsLength()
    {
        SoundPool pool = new SoundPool(4, Android.Media.Stream.Music, 0);
        int sound = pool.Load(Descriptor(WriteSilentWave(20)), 1);

        int stream = pool.Play(sound, 1f, 1f, 0, 0, 1f);
        System.Threading.Thread.Sleep(60);

        Assert.Null(pool.GetStream(stream));
    }

    [Fact]
    public void MediaPlayerFollowsAndroidsStates()
    {
        string path = WriteSilentWave(100);
        MediaPlayer player = new MediaPlayer();
        player.SetDataSource(new Java.IO.FileDescriptor(path), 0, new FileInfo(path).Length);
        player.Prepare();
        player.Looping = true;
        player.SetVolume(0.3f, 0.3f);

        player.Start();
        Assert.True(player.IsPlaying);
        player.Pause();
        Assert.False(player.IsPlaying);
        player.Start();
        Assert.True(player.IsPlaying);
        player.Stop();
        Assert.False(player.IsPlaying);
        player.Start();
        Assert.False(player.IsPlaying);
        Assert.Equal(0.3f, player.LeftVolume);

        Assert.Throws<Java.Lang.IllegalStateException>(() => player.SetDataSource(new Java.IO.FileDescriptor(path), 0, 1));
        player.Reset();
        player.SetDataSource(new Java.IO.FileDescriptor(path), 0, new FileInfo(path).Length);
    }

    [Fact]
    public void AssetManagerReportsAMissingAssetAsFileNotFound()
    {
        AssetManager assets = new Activity().Assets;

        Assert.Throws<Java.IO.FileNotFoundException>(() => assets.OpenFd("no-such-sound-" + Guid.NewGuid().ToString("N") + ".wav"));
        Assert.Throws<Java.IO.FileNotFoundException>(() => assets.Open("no-such-file-" + Guid.NewGuid().ToString("N")));
    }

    [Fact]
    public void GlHandsOutTextureIdsAndAnswersNoError()
    {
        int first;
        int second;
        int size;
        GL.GenTextures(1, out first);
        GL.GenTextures(1, out second);
        GL.GetInteger(All.MaxTextureSize, out size);

        Assert.NotEqual(0, first);
        Assert.NotEqual(first, second);
        Assert.True(GL.IsTexture(first));
        GL.DeleteTextures(1, ref first);
        Assert.False(GL.IsTexture(first));
        Assert.True(GL.IsTexture(second));
        Assert.True(size >= 1024);
        Assert.Equal(All.NoError, GL.GetError());
    }

    class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public override IInputConnection OnCreateInputConnection(EditorInfo outAttrs)
        {
            outAttrs.InputType = Android.Text.InputTypes.TextVariationEmailAddress;
            return null;
        }
    }

    [Fact]
    public void InputMethodManagerRecordsTheSoftKeyboard()
    {
        Activity activity = new Activity();
        TextView view = new TextView(activity);
        InputMethodManager keyboard = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);

        keyboard.RestartInput(view);
        keyboard.ToggleSoftInput(ShowFlags.Forced, 0);
        Assert.True(keyboard.IsSoftInputVisible);
        Assert.Equal(Android.Text.InputTypes.TextVariationEmailAddress, keyboard.CurrentInputEditorInfo.InputType);

        keyboard.HideSoftInputFromWindow(view.WindowToken, 0);
        Assert.False(keyboard.IsSoftInputVisible);
    }

    class KeyRecorder : Java.Lang.Object, View.IOnKeyListener
    {
        public Keycode LastKey;

        public bool OnKey(View v, Keycode keyCode, KeyEvent e)
        {
            LastKey = keyCode;
            return true;
        }
    }

    [Fact]
    public void KeysReachTheViewsKeyListener()
    {
        View view = new View(new Activity());
        KeyRecorder recorder = new KeyRecorder();
        view.SetOnKeyListener(recorder);

        Assert.True(view.DispatchKeyEvent(new KeyEvent(KeyEventActions.Up, Keycode.Back)));
        Assert.Equal(Keycode.Back, recorder.LastKey);
        Assert.Equal((int)'\n', new KeyEvent(KeyEventActions.Up, Keycode.Enter).UnicodeChar);
        Assert.Equal((int)'q', new KeyEvent(KeyEventActions.Up, (Keycode)45).UnicodeChar);
    }

    class TouchRecorder : Java.Lang.Object, View.IOnTouchListener
    {
        public int Touches;

        public bool OnTouch(View v, MotionEvent e)
        {
            Touches++;
            return true;
        }
    }

    [Fact]
    public void ALayoutPassesTouchesAndKeysToTheGameViewUnderTheAd()
    {
        Activity activity = new Activity();
        Android.Widget.FrameLayout layout = new Android.Widget.FrameLayout(activity);
        View game = new View(activity);
        TouchRecorder touches = new TouchRecorder();
        KeyRecorder keys = new KeyRecorder();
        game.SetOnTouchListener(touches);
        game.SetOnKeyListener(keys);
        layout.AddView(game);
        layout.AddView(new AdView(activity));
        activity.SetContentView(layout);
        game.FocusableInTouchMode = true;
        game.RequestFocus();

        layout.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 10f, 20f, 0));
        layout.DispatchTouchEvent(MotionEvent.Obtain(0, 16, MotionEventActions.Move, 12f, 20f, 0));
        layout.DispatchTouchEvent(MotionEvent.Obtain(0, 32, MotionEventActions.Up, 12f, 20f, 0));
        layout.DispatchKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.Del));

        Assert.Equal(3, touches.Touches);
        Assert.Equal(Keycode.Del, keys.LastKey);
        Assert.Equal(1280, game.Width);
    }

    [Fact]
    public void TheGameViewRunsFramesOnlyWhileRunningAndNotPaused()
    {
        AndroidGameView view = new AndroidGameView(new Activity());
        int loads = 0;
        int updates = 0;
        int renders = 0;
        view.Load += (s, e) => loads++;
        view.UpdateFrame += (s, e) => updates++;
        view.RenderFrame += (s, e) => renders++;

        Assert.False(view.RunFrame(1.0 / 60.0));
        view.Run(60.0);
        Assert.True(view.RunFrame(1.0 / 60.0));
        view.Pause();
        Assert.False(view.RunFrame(1.0 / 60.0));
        view.Resume();
        view.Run(60.0);
        Assert.True(view.RunFrame(1.0 / 60.0));

        Assert.Equal(1, loads);
        Assert.Equal(2, updates);
        Assert.Equal(2, renders);
        Assert.NotNull(view.GraphicsMode);
    }

    [Fact]
    public void StartActivityRecordsTheUrlToOpen()
    {
        Activity activity = new Activity();

        activity.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://example.com/page")));

        Assert.Equal("http://example.com/page", activity.StartedIntents[0].Data.ToString());
    }

    [Fact]
    public void TheAdViewKeepsTheRequestItWasAskedToLoad()
    {
        AdView ad = new AdView(new Activity());
        AdRequest request = new AdRequest.Builder().AddTestDevice(AdRequest.DeviceIdEmulator).AddTestDevice("abc").Build();

        ad.LoadAd(request);

        Assert.Same(request, ad.LastRequest);
        Assert.Equal(2, ad.LastRequest.TestDevices.Count);
    }

    [Fact]
    public void WindowRecordsFlagsAndFeatures()
    {
        Activity activity = new Activity();

        activity.Window.AddFlags(WindowManagerFlags.Fullscreen);
        activity.RequestWindowFeature(WindowFeatures.NoTitle);
        activity.Window.SetSoftInputMode(SoftInput.AdjustPan);

        Assert.Equal(WindowManagerFlags.Fullscreen, activity.Window.Attributes.Flags);
        Assert.True(activity.Window.HasFeature(WindowFeatures.NoTitle));
        Assert.Equal(SoftInput.AdjustPan, activity.Window.Attributes.SoftInputMode);
    }
}
