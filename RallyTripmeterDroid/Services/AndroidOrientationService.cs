/*
 * Applies the orientation chosen in the settings by setting the activity's requested screen
 * orientation. Landscape maps to landscape and any other value to portrait.
 */
using Android.App;
using Android.Content.PM;
using RallyTripmeter.Models;
using RallyTripmeter.Services;

namespace RallyTripmeter.Droid.Services
{
    public class AndroidOrientationService : IOrientationService
    {
        private readonly Activity _activity;

        public AndroidOrientationService(Activity activity)
        {
            _activity = activity;
        }

        public void SetOrientation(Orientation orientation)
        {
            _activity.RequestedOrientation = orientation == Orientation.Landscape
                ? ScreenOrientation.Landscape
                : ScreenOrientation.Portrait;
        }
    }
}
