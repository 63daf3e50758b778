// Stand-in for the Mono.Android types that MainActivity and the Android services use, with the
// Android names and signatures. The activity's lifecycle is run by stubs/Device.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        /// <summary>
        /// Does nothing here, whereas Mono.Android's Java.Lang.Object releases its Java peer.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string msg) => Write("D", tag, msg);

        public static int Info(string tag, string msg) => Write("I", tag, msg);

        private static int Write(string priority, string tag, string msg)
        {
            Phone.Say($"log {priority}/{tag}: {msg}");
            // Always 0 here; Android's Log returns the number of bytes written.
            return 0;
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }
}

namespace Android.Views
{
    public enum Keycode
    {
        Back = 4,
        VolumeUp = 24,
        VolumeDown = 25
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }
}

namespace Android.Content
{
    public class Intent : Java.Lang.Object
    {
        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; }
    }

    public class Context : Java.Lang.Object
    {
        public const string LocationService = "location";

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            // Only the location service exists here, and any other name gives null, unlike
            // Android, which returns the named system service.
            return name == LocationService ? Locations.LocationManager.Instance : null;
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public string Theme { get; set; }
    }

    public class Activity : Context
    {
        private ScreenOrientation _requestedOrientation = ScreenOrientation.Unspecified;

        public bool IsFinishing { get; private set; }

        public ScreenOrientation RequestedOrientation
        {
            get => _requestedOrientation;
            set
            {
                _requestedOrientation = value;
                Phone.Say($"orientation requested: {value}");
                Phone.Turn(value);
            }
        }

        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected internal virtual void OnStart()
        {
        }

        protected internal virtual void OnResume()
        {
        }

        protected internal virtual void OnPause()
        {
        }

        protected internal virtual void OnDestroy()
        {
        }

        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) => false;

        public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e) => false;

        public virtual void OnBackPressed() => Finish();

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public void StartActivity(Intent intent) => Phone.Say($"opens {intent.Action}");

        /// <summary>The phone takes the activity down: paused, then destroyed.</summary>
        public void Finish()
        {
            // Pause and destroy run before Finish returns here; on Android, finish only asks the
            // system, which runs them later.
            if (IsFinishing)
                return;

            IsFinishing = true;
            OnPause();
            OnDestroy();
            Phone.Say("app closed");
        }

        /// <summary>
        /// Same as Finish here; Android also finishes the activities below this one in its task.
        /// </summary>
        public void FinishAffinity() => Finish();
    }
}
