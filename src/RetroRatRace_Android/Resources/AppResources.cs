using Android.Runtime;

[System.CodeDom.Compiler.GeneratedCode("Xamarin.Android.Build.Tasks", "1.0.0.0")]
internal class AppResources
{
    static AppResources()
    {
        ResourceIdManager.UpdateIdValues();
    }

    public AppResources()
    {
    }

    public class Layout
    {
        static Layout()
        {
            ResourceIdManager.UpdateIdValues();
        }

        private Layout()
        {
        }
    }

    public class Drawable
    {
        public static int IconId;

        static Drawable()
        {
            IconId = 2130837504;
            ResourceIdManager.UpdateIdValues();
        }

        private Drawable()
        {
        }
    }
}
