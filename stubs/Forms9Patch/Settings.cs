// Stand-in for Forms9Patch's Android Settings: on a real phone it sets up the Android side of the
// package; the stand-in phone draws nothing, so there is nothing to set up.
using Android.App;

namespace Forms9Patch.Droid
{
    public static class Settings
    {
        public static void Initialize(Activity activity, string licenseKey = null)
        {
        }
    }
}
