using System.Collections.Generic;
using Android.Views;

// Keys that are down, so a key up without its key down can be told apart
internal class KeyUpTracker
{
    private HashSet<Keycode> keysDown = new HashSet<Keycode>();

    /// <summary>
    /// A key that is already down keeps a single entry, so one key up clears it.
    /// </summary>
    public void AddKeyDownTracker(Keycode keyCode)
    {
        keysDown.Add(keyCode);
    }

    public bool ContainsKeyDownTracker(Keycode keyCode)
    {
        return keysDown.Contains(keyCode);
    }

    public void RemoverKeyDownTracker(Keycode keyCode)
    {
        // Removing a key that was never added leaves the set unchanged.
        keysDown.Remove(keyCode);
    }
}
