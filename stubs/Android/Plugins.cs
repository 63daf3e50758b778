// Stand-ins for the Android Init calls of the InputKit and CarouselView plug-ins. They register the
// plug-ins' renderers on a real phone; the stand-in phone has no renderers, so there is nothing to do.
using Android.Content;
using Android.OS;

namespace Plugin.InputKit.Platforms.Droid
{
    public static class Config
    {
        public static void Init(Context context, Bundle savedInstanceState)
        {
        }
    }
}

namespace CarouselView.FormsPlugin.Droid
{
    public class CarouselViewRenderer
    {
        public static void Init()
        {
        }
    }
}
