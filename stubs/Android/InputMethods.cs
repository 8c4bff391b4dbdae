// Stands in for Mono.Android's Android.Views.InputMethods: InputMethodManager (soft keyboard shown or hidden), EditorInfo and their flags.
using System;
using Android.OS;
using Android.Text;

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0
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
        // Whether the soft keyboard is up (what a person would see).
        public bool IsSoftInputVisible { get; private set; }

        // What the view last told the keyboard about its text (input type, IME options).
        public EditorInfo CurrentInputEditorInfo { get; private set; }

        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            bool wasVisible = IsSoftInputVisible;
            IsSoftInputVisible = false;
            return wasVisible;
        }

        public void RestartInput(View view)
        {
            EditorInfo info = new EditorInfo();
            view.OnCreateInputConnection(info);
            CurrentInputEditorInfo = info;
        }

        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags)
        {
            IsSoftInputVisible = !IsSoftInputVisible;
        }
    }
}
