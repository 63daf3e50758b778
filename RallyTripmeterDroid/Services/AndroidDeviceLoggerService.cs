/*
 * Sends info messages to the Android system log under the given tag.
 */
using Android.Util;
using RallyTripmeter.Services;

namespace RallyTripmeter.Droid.Services
{
    public class AndroidDeviceLoggerService : IDeviceLoggerService
    {
        public void Info(string tag, string message)
        {
            Log.Info(tag, message);
        }
    }
}
