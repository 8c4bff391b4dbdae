// Stands in for Mono.Android's Android.Views key and touch input: Keycode, KeyEvent, KeyEventActions, MotionEvent, MotionEventActions, a joystick's source and axes.
using System;

namespace Android.Views
{
    // Values as Android's KeyEvent.KEYCODE_*.
    public enum Keycode
    {
        Unknown = 0,
        Back = 4,
        Num0 = 7,
        Num9 = 16,
        VolumeUp = 24,
        VolumeDown = 25,
        A = 29,
        Z = 54,
        Comma = 55,
        Period = 56,
        Space = 62,
        Enter = 66,
        Del = 67,
        Minus = 69,
        At = 77
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
        Multiple = 2
    }

    public class KeyEvent : Java.Lang.Object
    {
        // A key press or release, as the device's keyboard sends it.
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        // A key press or release with the modifier keys held at the time (MetaState).
        public KeyEvent(long downTime, long eventTime, KeyEventActions action, Keycode code, int repeat, MetaKeyStates metaState)
        {
            Action = action;
            KeyCode = code;
            RepeatCount = repeat;
            MetaState = metaState;
        }

        // Typed text delivered in one go (action Multiple, key code Unknown), as soft keyboards do.
        public KeyEvent(long time, string characters, int deviceId, int flags)
        {
            Action = KeyEventActions.Multiple;
            KeyCode = Keycode.Unknown;
            Characters = characters;
        }

        public KeyEventActions Action { get; private set; }

        public Keycode KeyCode { get; private set; }

        public string Characters { get; private set; }

        public int RepeatCount { get; private set; }

        public MetaKeyStates MetaState { get; private set; }

        // The character the key types on a plain (unshifted) keyboard, 0 for none.
        public int UnicodeChar
        {
            get
            {
                if ((MetaState & MetaKeyStates.CtrlOn) != 0)
                    return 0;
                int code = (int)KeyCode;
                if (code >= (int)Keycode.A && code <= (int)Keycode.Z)
                    return 'a' + (code - (int)Keycode.A);
                if (code >= (int)Keycode.Num0 && code <= (int)Keycode.Num9)
                    return '0' + (code - (int)Keycode.Num0);
                switch (KeyCode)
                {
                    case Keycode.Comma: return ',';
                    case Keycode.Period: return '.';
                    case Keycode.Space: return ' ';
                    case Keycode.Enter: return '\n';
                    case Keycode.Minus: return '-';
                    case Keycode.At: return '@';
                }
                return 0;
            }
        }
    }

    [Flags]
    public enum MetaKeyStates
    {
        None = 0,
        CtrlOn = 0x1000
    }

    [Flags]
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        PointerDown = 5,
        PointerUp = 6,
        Mask = 0xff,
        PointerIndexMask = 0xff00,
        PointerIndexShift = 8
    }

    public class MotionEvent : Java.Lang.Object
    {
        readonly int[] pointerIds;
        readonly float[] xs;
        readonly float[] ys;

        MotionEvent(MotionEventActions action, int[] pointerIds, float[] xs, float[] ys)
        {
            Action = action;
            this.pointerIds = pointerIds;
            this.xs = xs;
            this.ys = ys;
        }

        // A one-finger event, as Android's MotionEvent.obtain makes it.
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
        {
            return new MotionEvent(action, new int[] { 0 }, new float[] { x }, new float[] { y });
        }

        // An event for several fingers; action may carry the pointer index (PointerDown/PointerUp).
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, int[] pointerIds, float[] xs, float[] ys)
        {
            return new MotionEvent(action, (int[])pointerIds.Clone(), (float[])xs.Clone(), (float[])ys.Clone());
        }

        public MotionEventActions Action { get; private set; }

        public MotionEventActions ActionMasked
        {
            get { return Action & MotionEventActions.Mask; }
        }

        public int ActionIndex
        {
            get { return ((int)Action & (int)MotionEventActions.PointerIndexMask) >> (int)MotionEventActions.PointerIndexShift; }
        }

        public int PointerCount
        {
            get { return pointerIds.Length; }
        }

        public int GetPointerId(int pointerIndex)
        {
            return pointerIds[pointerIndex];
        }

        public float GetX(int pointerIndex)
        {
            return xs[pointerIndex];
        }

        public float GetY(int pointerIndex)
        {
            return ys[pointerIndex];
        }

        // A joystick's axes X and Y are the event's x and y.
        public InputSourceType Source { get; set; }

        // Only X and Y are carried here; other axes read 0.
        public float GetAxisValue(Axis axis)
        {
            if (axis == Axis.X)
                return xs[0];
            if (axis == Axis.Y)
                return ys[0];
            return 0f;
        }
    }

    [Flags]
    public enum InputSourceType
    {
        Joystick = 0x01000010
    }

    public enum Axis
    {
        X = 0,
        Y = 1,
        Z = 11,
        Rz = 14
    }
}
