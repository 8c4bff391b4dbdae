// Stands in for Mono.Android's Android.Views.InputMethods: InputMethodManager (no soft keyboard shows), EditorInfo and their flags.
using System;
using Android.OS;
using Android.Text;

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags
    {
    }

    [Flags]
    public enum ShowFlags
    {
        Forced = 2
    }

    [Flags]
    public enum ImeFlags
    {
        NoFullscreen = 0x2000000
    }

    public interface IInputConnection
    {
    }

    public class EditorInfo : Java.Lang.Object
    {
        public InputTypes InputType { get; set; }

        public ImeFlags ImeOptions { get; set; }
    }

    public class InputMethodManager : Java.Lang.Object
    {
        public void HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
        }

        public void RestartInput(View view)
        {
            EditorInfo info = new EditorInfo();
            view.OnCreateInputConnection(info);
        }

        /// <summary>
        /// Does nothing in this stub, unlike Android, which shows or hides the soft keyboard.
        /// </summary>
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags)
        {
        }
    }
}
