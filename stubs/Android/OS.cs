// Stands in for Mono.Android's Android.OS: Bundle (saved instance state), IBinder (window token) and Build (device model, Android version).

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public interface IBinder
    {
    }

    // The token a window hands its views.
    public class Binder : Java.Lang.Object, IBinder
    {
    }
}

namespace Android.OS
{
    // What the device says about itself (the stand-in device's own values).
    public static class Build
    {
        public static readonly string Manufacturer = "RetroRatRace";

        public static readonly string Model = "Device stand-in";

        public static class VERSION
        {
            public static readonly string Release = "4.4.2";
        }
    }
}
