// Stands in for Mono.Android's Android.Widget.FrameLayout: a group whose children all fill it.
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }
}
