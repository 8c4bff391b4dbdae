// Stands in for Xamarin's OpenTK: FrameEventArgs, GraphicsMode/ColorFormat, AndroidGraphicsMode and AndroidGameView (frames driven by the device stand-in).
using System;
using Android.Content;
using Android.Runtime;

namespace OpenTK
{
    public class FrameEventArgs : EventArgs
    {
    }
}

namespace OpenTK.Graphics
{
    public struct ColorFormat
    {
        public ColorFormat(int red, int green, int blue, int alpha)
        {
        }
    }

    public class GraphicsMode
    {
    }
}

namespace OpenTK.Platform.Android
{
    using OpenTK.Graphics;

    public class AndroidGraphicsMode : GraphicsMode
    {
        public AndroidGraphicsMode(ColorFormat color, int depth, int stencil, int samples, int buffers, bool stereo)
        {
        }
    }

    // The GL surface view. On the device stand-in there is no surface: CreateFrameBuffer settles the graphics mode,
    // Run starts the loop, and the device calls RunFrame once per frame (update, then render) while the view runs and isn't paused.
    public class AndroidGameView : global::Android.Views.View
    {
        bool hasFrameBuffer;
        bool loaded;

        public AndroidGameView(Context context) : base(context)
        {
        }

        public AndroidGameView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public event EventHandler<EventArgs> Load;

        public event EventHandler<FrameEventArgs> UpdateFrame;

        public event EventHandler<FrameEventArgs> RenderFrame;

        public event EventHandler<EventArgs> Resize;

        public GraphicsMode GraphicsMode { get; set; }

        public bool IsRunning { get; private set; }

        public bool IsPaused { get; private set; }

        protected virtual void CreateFrameBuffer()
        {
            if (GraphicsMode == null)
                GraphicsMode = new AndroidGraphicsMode(new ColorFormat(5, 6, 5, 0), 16, 0, 0, 2, false);
            hasFrameBuffer = true;
        }

        public void SwapBuffers()
        {
        }

        public void Run(double updatesPerSecond)
        {
            if (!hasFrameBuffer)
                CreateFrameBuffer();
            if (!loaded)
            {
                loaded = true;
                OnLoad(EventArgs.Empty);
            }
            IsRunning = true;
        }

        public void Stop()
        {
            IsRunning = false;
        }

        public virtual void Pause()
        {
            IsPaused = true;
        }

        public virtual void Resume()
        {
            IsPaused = false;
        }

        // One frame of the loop, called by the device stand-in; false when the view isn't running or is paused.
        public bool RunFrame(double elapsedSeconds)
        {
            if (!IsRunning || IsPaused)
                return false;
            FrameEventArgs e = new FrameEventArgs();
            OnUpdateFrame(e);
            OnRenderFrame(e);
            return true;
        }

        protected virtual void OnLoad(EventArgs e)
        {
            if (Load != null)
                Load(this, e);
        }

        protected virtual void OnUpdateFrame(FrameEventArgs e)
        {
            if (UpdateFrame != null)
                UpdateFrame(this, e);
        }

        protected virtual void OnRenderFrame(FrameEventArgs e)
        {
            if (RenderFrame != null)
                RenderFrame(this, e);
        }

        protected virtual void OnResize(EventArgs e)
        {
            if (Resize != null)
                Resize(this, e);
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            OnResize(EventArgs.Empty);
        }
    }
}
