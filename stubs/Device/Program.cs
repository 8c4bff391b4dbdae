// Stands in for the Android device and its launcher: what Android does for this app and no more. It creates the
// launcher activity (MainActivity), calls OnCreate/OnResume, runs the game view's frame loop (update + render,
// 60 frames a second of game time), hands the view the touches, keys, typed text and pause/resume of a SCRIPT,
// then calls OnPause/OnDestroy. When the app finishes itself, the device pauses and destroys it and skips the rest. What shows in the terminal is the game's own log (Logger, echoed to the console)
// and the stand-ins' device lines.
//
//   dotnet run --project stubs/Device -- [--files DIR] SCRIPT
//
// The app's files folder is DIR (or $RRR_FILES); without either, a fresh temp folder. Give the same DIR again and
// the run sees what the earlier run saved (profiles, settings, best times).
//
// SCRIPT: one step a line; blank lines and lines starting with # are skipped.
//   wait N          run N frames
//   down X Y        touch down at pixel X,Y (the screen is 1280x720)
//   move X Y        the finger moves to X,Y
//   up X Y          the finger lifts at X,Y
//   keydown CODE    key down, CODE an Android keycode (4 Back, 66 Enter, 67 Del, 19-22 DPad up/down/left/right)
//   keyup CODE      key up
//   stick X Y       a gamepad's left stick at X,Y (-1..1 each, y down; stick 0 0 lets go)
//   type TEXT       the soft keyboard sends TEXT (the rest of the line)
//   pause           the app goes to the background (OnPause)
//   resume          the app comes back (OnResume)
using System;
using System.Globalization;
using System.IO;
using Android.Views;
using OpenTK.Platform.Android;

static class Program
{
    const double FrameSeconds = 1.0 / 60.0;

    static RetroRatRace.MainActivity activity;
    static long eventTime;
    static bool ctrlHeld;
    static int skipped;

    static int Main(string[] args)
    {
        string files = Environment.GetEnvironmentVariable("RRR_FILES");
        string script = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--files" && i + 1 < args.Length)
                files = args[++i];
            else
                script = args[i];
        }
        if (script == null)
        {
            Console.Error.WriteLine("usage: dotnet run --project stubs/Device -- [--files DIR] SCRIPT");
            return 2;
        }
        string[] steps = File.ReadAllLines(script);
        if (string.IsNullOrEmpty(files))
            files = Path.Combine(Path.GetTempPath(), "RetroRatRace-files-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(files);
        Android.Content.Context.FilesPath = Path.GetFullPath(files);
        Console.WriteLine("[device] files folder: " + Android.Content.Context.FilesPath);

        activity = new RetroRatRace.MainActivity();
        activity.PerformCreate(null);
        // The log's console echo (the game's own switch), and what the log file holds from before it was on.
        Console.Write(Logger.Instance.Buffer.ToString());
        Logger.Instance.EnableConsole();
        activity.PerformResume();

        int lineNumber = 0;
        foreach (string raw in steps)
        {
            lineNumber++;
            string line = raw.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            if (activity.IsFinishing)
            {
                skipped++;
                continue;
            }
            string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            switch (parts[0])
            {
                case "wait":
                    Frames(int.Parse(parts[1], CultureInfo.InvariantCulture));
                    break;
                case "down":
                    Touch(MotionEventActions.Down, parts);
                    break;
                case "move":
                    Touch(MotionEventActions.Move, parts);
                    break;
                case "up":
                    Touch(MotionEventActions.Up, parts);
                    break;
                case "keydown":
                    Key(KeyEventActions.Down, int.Parse(parts[1], CultureInfo.InvariantCulture));
                    break;
                case "keyup":
                    Key(KeyEventActions.Up, int.Parse(parts[1], CultureInfo.InvariantCulture));
                    break;
                case "stick":
                    MotionEvent stick = MotionEvent.Obtain(0, eventTime, MotionEventActions.Move, float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture), 0);
                    stick.Source = InputSourceType.Joystick;
                    activity.Window.DecorView.DispatchGenericMotionEvent(stick);
                    break;
                case "type":
                    activity.Window.DecorView.DispatchKeyEvent(new KeyEvent(eventTime, line.Substring(4).TrimStart(), 0, 0));
                    break;
                case "pause":
                    activity.PerformPause();
                    break;
                case "resume":
                    activity.PerformResume();
                    break;
                default:
                    Console.Error.WriteLine(script + ":" + lineNumber + ": unknown step: " + line);
                    return 2;
            }
        }

        if (activity.IsFinishing)
            Console.WriteLine("[device] the app finished; " + skipped + " step(s) of the script skipped");
        activity.PerformPause();
        activity.PerformDestroy();
        return 0;
    }

    // A key event carries the Ctrl state of the keyboard (keycodes 113/114 held), as Android's meta state does.
    static void Key(KeyEventActions action, int code)
    {
        if (code == 113 || code == 114)
            ctrlHeld = action == KeyEventActions.Down;
        activity.Window.DecorView.DispatchKeyEvent(new KeyEvent(eventTime, eventTime, action, (Keycode)code, 0, ctrlHeld ? MetaKeyStates.CtrlOn : MetaKeyStates.None));
    }

    static void Touch(MotionEventActions action, string[] parts)
    {
        eventTime += 16;
        float x = float.Parse(parts[1], CultureInfo.InvariantCulture);
        float y = float.Parse(parts[2], CultureInfo.InvariantCulture);
        activity.Window.DecorView.DispatchTouchEvent(MotionEvent.Obtain(0, eventTime, action, x, y, 0));
    }

    // The GL views' render loop: each frame, every running game view in the window gets its update and render.
    static void Frames(int count)
    {
        for (int i = 0; i < count && !activity.IsFinishing; i++)
        {
            eventTime += 16;
            RunFrame(activity.Window.DecorView);
        }
    }

    static void RunFrame(View view)
    {
        AndroidGameView gameView = view as AndroidGameView;
        if (gameView != null)
            gameView.RunFrame(FrameSeconds);
        ViewGroup group = view as ViewGroup;
        if (group != null)
        {
            for (int i = 0; i < group.ChildCount; i++)
                RunFrame(group.GetChildAt(i));
        }
    }
}
