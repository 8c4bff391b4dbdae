// Stands in for Mono.Android's Android.Content.PM: ConfigChanges and ScreenOrientation (values as Android's).
using System;

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        KeyboardHidden = 0x20,
        Orientation = 0x80
    }

    public enum ScreenOrientation
    {
        SensorLandscape = 6
    }
}
