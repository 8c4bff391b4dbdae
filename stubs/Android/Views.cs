// Stands in for Mono.Android's Android.Views: View (focus, key listener, touch, joystick motion, input connection), ViewGroup, Window and their flags.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views.InputMethods;

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 0x400
    }

    public enum WindowFeatures
    {
        NoTitle = 1
    }

    [Flags]
    public enum SoftInput
    {
        AdjustPan = 0x20
    }

    public class WindowManagerLayoutParams : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; set; }
    }

    public class Window : Java.Lang.Object
    {
        readonly List<WindowFeatures> features = new List<WindowFeatures>();
        readonly WindowManagerLayoutParams attributes = new WindowManagerLayoutParams();
        readonly IBinder token = new Binder();
        readonly Context context;
        View contentView;

        public Window(Context context)
        {
            this.context = context;
        }

        public WindowManagerLayoutParams Attributes
        {
            get { return attributes; }
        }

        public void AddFlags(WindowManagerFlags flags)
        {
            attributes.Flags |= flags;
        }

        /// <summary>
        /// This stub ignores the mode, unlike Android, which stores it in the window's layout
        /// attributes as the soft input mode.
        /// </summary>
        public void SetSoftInputMode(SoftInput mode)
        {
        }

        public bool RequestFeature(WindowFeatures featureId)
        {
            if (contentView != null)
                throw new Android.Util.AndroidRuntimeException("requestFeature() must be called before adding content");
            if (!features.Contains(featureId))
                features.Add(featureId);
            // This stub always returns true, while Android returns whether the window supports the
            // feature.
            return true;
        }

        public bool HasFeature(WindowFeatures feature)
        {
            return features.Contains(feature);
        }

        /// <summary>
        /// In this stub the decor view is the content view itself, and it is null before
        /// SetContentView. On Android it is the window's own top-level view, created on demand and
        /// never null, and it holds the content view inside it.
        /// </summary>
        public View DecorView
        {
            get { return contentView; }
        }

        public void SetContentView(View view)
        {
            contentView = view;
            view.AttachToWindow(token, context.Resources.DisplayMetrics.WidthPixels, context.Resources.DisplayMetrics.HeightPixels);
        }
    }

    public class View : Java.Lang.Object
    {
        public interface IOnKeyListener
        {
            bool OnKey(View v, Keycode keyCode, KeyEvent e);
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public interface IOnGenericMotionListener
        {
            bool OnGenericMotion(View v, MotionEvent e);
        }

        IOnKeyListener keyListener;
        IOnTouchListener touchListener;
        IOnGenericMotionListener genericMotionListener;
        IBinder windowToken;

        public View(Context context)
        {
        }

        public View(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public bool FocusableInTouchMode { get; set; }

        public bool IsFocused { get; private set; }

        // This view or one inside it has the focus.
        public virtual bool HasFocus
        {
            get { return IsFocused; }
        }

        public IBinder WindowToken
        {
            get { return windowToken; }
        }

        public virtual void AttachToWindow(IBinder token, int width, int height)
        {
            windowToken = token;
            Layout(width, height);
        }

        // Android's layout pass giving the view its size.
        public void Layout(int width, int height)
        {
            int oldWidth = Width;
            int oldHeight = Height;
            Width = width;
            Height = height;
            if (width != oldWidth || height != oldHeight)
                OnSizeChanged(width, height, oldWidth, oldHeight);
        }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
        }

        /// <summary>
        /// Unlike Android, this stub does not take the focus from the view that held it before.
        /// Several views can then report IsFocused at once, and FocusedChild picks the first in
        /// child order.
        /// </summary>
        public bool RequestFocus()
        {
            if (!FocusableInTouchMode)
                return false;
            IsFocused = true;
            return true;
        }

        public void SetOnKeyListener(IOnKeyListener listener)
        {
            keyListener = listener;
        }

        public void SetOnTouchListener(IOnTouchListener listener)
        {
            touchListener = listener;
        }

        public void SetOnGenericMotionListener(IOnGenericMotionListener listener)
        {
            genericMotionListener = listener;
        }

        public virtual IInputConnection OnCreateInputConnection(EditorInfo outAttrs)
        {
            return null;
        }

        public virtual bool OnCheckIsTextEditor()
        {
            return false;
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            return false;
        }

        // How Android hands a view a touch: its touch listener first, then OnTouchEvent.
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (touchListener != null && touchListener.OnTouch(this, e))
                return true;
            return OnTouchEvent(e);
        }

        // How Android hands the focused view a key: to its key listener.
        public virtual bool DispatchKeyEvent(KeyEvent e)
        {
            // Unlike Android, a key that the listener declines, or one sent when no listener is
            // set, goes no further, because this stub has no OnKeyDown or OnKeyUp step.
            return keyListener != null && keyListener.OnKey(this, e.KeyCode, e);
        }

        // A joystick's motion goes, as a key does, to the focused view's listener.
        public virtual bool DispatchGenericMotionEvent(MotionEvent e)
        {
            return genericMotionListener != null && genericMotionListener.OnGenericMotion(this, e);
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();
        View touchTarget;

        public ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount
        {
            get { return children.Count; }
        }

        public View GetChildAt(int index)
        {
            return children[index];
        }

        public void AddView(View child)
        {
            children.Add(child);
            if (WindowToken != null)
                child.AttachToWindow(WindowToken, Width, Height);
        }

        public override void AttachToWindow(IBinder token, int width, int height)
        {
            base.AttachToWindow(token, width, height);
            foreach (View child in children)
                child.AttachToWindow(token, width, height);
        }

        public override bool HasFocus
        {
            get
            {
                if (IsFocused)
                    return true;
                foreach (View child in children)
                    if (child.HasFocus)
                        return true;
                return false;
            }
        }

        // As Android's: a down goes to the topmost child that takes it, and the rest of that gesture follows it there.
        // (Children fill the group here: a stand-in has no layout positions.)
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            if (e.ActionMasked == MotionEventActions.Down)
            {
                touchTarget = null;
                for (int i = children.Count - 1; i >= 0; i--)
                {
                    if (children[i].DispatchTouchEvent(e))
                    {
                        touchTarget = children[i];
                        break;
                    }
                }
                return touchTarget != null || base.DispatchTouchEvent(e);
            }
            bool handled = touchTarget != null ? touchTarget.DispatchTouchEvent(e) : base.DispatchTouchEvent(e);
            if (e.ActionMasked == MotionEventActions.Up || e.ActionMasked == MotionEventActions.Cancel)
                touchTarget = null;
            return handled;
        }

        // The child holding the focus, when the group itself does not.
        View FocusedChild
        {
            get
            {
                if (!IsFocused)
                {
                    foreach (View child in children)
                        if (child.HasFocus)
                            return child;
                }
                return null;
            }
        }

        // Keys and joystick motion go to the child holding the focus.
        public override bool DispatchKeyEvent(KeyEvent e)
        {
            View child = FocusedChild;
            return child != null ? child.DispatchKeyEvent(e) : base.DispatchKeyEvent(e);
        }

        public override bool DispatchGenericMotionEvent(MotionEvent e)
        {
            View child = FocusedChild;
            return child != null ? child.DispatchGenericMotionEvent(e) : base.DispatchGenericMotionEvent(e);
        }
    }
}

namespace Android.Util
{
    public class AndroidRuntimeException : Java.Lang.Exception
    {
        public AndroidRuntimeException(string message) : base(message)
        {
        }
    }
}
