/*
 * Application hooks over the activity passed in: closing calls FinishAffinity on it, and the
 * settings hook opens the system location source settings screen.
 */
using Android.App;
using Android.Content;
using RallyTripmeter.Services;

namespace RallyTripmeter.Droid.Services
{
    public class AndroidApplicationService : IApplicationService
    {
        private readonly Activity _activity;

        public AndroidApplicationService(Activity activity)
        {
            _activity = activity;
        }

        public void CloseApplication()
        {
            _activity.FinishAffinity();
        }

        public void GoToDeviceSettings()
        {
            _activity.StartActivity(new Intent(Android.Provider.Settings.ActionLocationSourceSettings));
        }
    }
}
