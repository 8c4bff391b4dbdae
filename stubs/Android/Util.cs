// Stands in for Mono.Android's Android.Util.DisplayMetrics: the screen of a plausible landscape phone.
namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; } = 1280;

        public int HeightPixels { get; set; } = 720;

        public float Xdpi { get; set; } = 320f;

        public float Ydpi { get; set; } = 320f;
    }
}
