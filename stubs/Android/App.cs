// Stands in for Mono.Android's Android.App: Activity (lifecycle, window, content view, finish) and the [Activity] attribute.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public bool MainLauncher { get; set; }

        public bool HardwareAccelerated { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Activity : Context
    {
        Window window;

        public Window Window
        {
            get
            {
                if (window == null)
                    window = new Window(this);
                return window;
            }
        }

        public bool RequestWindowFeature(WindowFeatures featureId)
        {
            return Window.RequestFeature(featureId);
        }

        public void SetContentView(View view)
        {
            Window.SetContentView(view);
        }

        // Android then pauses and destroys the activity; the device stand-in asks this and does so.
        public bool IsFinishing { get; private set; }

        public void Finish()
        {
            IsFinishing = true;
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        // What Android's ActivityThread does to drive an activity; the device stand-in calls these.
        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        public void PerformResume()
        {
            OnResume();
        }

        public void PerformPause()
        {
            OnPause();
        }

        public void PerformDestroy()
        {
            OnDestroy();
        }
    }
}
