// Stand-in for the Android build of Xamarin.Essentials: the members the app calls, working on the
// stand-in phone (stubs/Android).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android;
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        internal static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            CurrentActivity = activity;
        }

        /// <summary>
        /// Does nothing here, where Xamarin.Essentials uses the results to complete its pending
        /// permission requests.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }

    /// <summary>
    /// Kept as Android keeps shared preferences: one XML file of the app's, here under the local
    /// application data folder (XDG_DATA_HOME).
    /// </summary>
    public static class Preferences
    {
        private static readonly object _lock = new object();
        private static string _loadedPath;
        private static XElement _map;

        private static string FilePath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
            AppInfo.PackageName, "shared_prefs.xml");

        public static bool Get(string key, bool defaultValue) => Read(key, bool.Parse, defaultValue);

        public static int Get(string key, int defaultValue) => Read(key, v => int.Parse(v, CultureInfo.InvariantCulture), defaultValue);

        public static long Get(string key, long defaultValue) => Read(key, v => long.Parse(v, CultureInfo.InvariantCulture), defaultValue);

        public static double Get(string key, double defaultValue) => Read(key, v => double.Parse(v, CultureInfo.InvariantCulture), defaultValue);

        public static void Set(string key, bool value) => Write(key, value.ToString());

        public static void Set(string key, int value) => Write(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, long value) => Write(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, double value) => Write(key, value.ToString("R", CultureInfo.InvariantCulture));

        private static T Read<T>(string key, Func<string, T> parse, T defaultValue)
        {
            lock (_lock)
            {
                var entry = Load().Elements("entry").FirstOrDefault(e => (string) e.Attribute("name") == key);
                return entry == null ? defaultValue : parse((string) entry.Attribute("value"));
            }
        }

        private static void Write(string key, string value)
        {
            lock (_lock)
            {
                var map = Load();
                map.Elements("entry").Where(e => (string) e.Attribute("name") == key).Remove();
                map.Add(new XElement("entry", new XAttribute("name", key), new XAttribute("value", value)));
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                map.Save(FilePath);
            }
        }

        /// <summary>Read once for each file; the file follows every Set.</summary>
        private static XElement Load()
        {
            var path = FilePath;
            if (path != _loadedPath)
            {
                _map = File.Exists(path) ? XElement.Load(path) : new XElement("map");
                _loadedPath = path;
            }
            return _map;
        }
    }

    public enum DisplayOrientation
    {
        Unknown = 0,
        Portrait = 1,
        Landscape = 2
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation)
        {
            Width = width;
            Height = height;
            Density = density;
            Orientation = orientation;
        }

        public double Width { get; }

        public double Height { get; }

        public double Density { get; }

        public DisplayOrientation Orientation { get; }
    }

    public class DisplayInfoChangedEventArgs : EventArgs
    {
        public DisplayInfoChangedEventArgs(DisplayInfo displayInfo)
        {
            DisplayInfo = displayInfo;
        }

        public DisplayInfo DisplayInfo { get; }
    }

    public static class DeviceDisplay
    {
        private static EventHandler<DisplayInfoChangedEventArgs> _mainDisplayInfoChanged;

        public static bool KeepScreenOn
        {
            get => Phone.KeepScreenOn;
            set => Phone.KeepScreenOn = value;
        }

        public static DisplayInfo MainDisplayInfo => new DisplayInfo(Phone.Width, Phone.Height, Phone.Density,
            Phone.Width > Phone.Height ? DisplayOrientation.Landscape : DisplayOrientation.Portrait);

        public static event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged
        {
            add
            {
                if (_mainDisplayInfoChanged == null)
                    Phone.DisplayChanged += OnDisplayChanged;
                _mainDisplayInfoChanged += value;
            }
            remove
            {
                _mainDisplayInfoChanged -= value;
                if (_mainDisplayInfoChanged == null)
                    Phone.DisplayChanged -= OnDisplayChanged;
            }
        }

        private static void OnDisplayChanged(object sender, EventArgs e) =>
            _mainDisplayInfoChanged?.Invoke(null, new DisplayInfoChangedEventArgs(MainDisplayInfo));
    }

    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action)
        {
            if (Phone.IsMainThread)
                action();
            else
                Phone.Post(action);
        }
    }

    public static class Launcher
    {
        /// <summary>
        /// Only prints the URI and completes at once, while Xamarin.Essentials starts an activity
        /// to open it.
        /// </summary>
        public static Task OpenAsync(Uri uri)
        {
            Phone.Say($"opens {uri}");
            return Task.CompletedTask;
        }
    }

    /// <summary>The app as its head assembly describes it, as the manifest does on a real phone.</summary>
    public static class AppInfo
    {
        public static string PackageName => Platform.CurrentActivity.GetType().Assembly.GetName().Name;

        public static string VersionString => Platform.CurrentActivity.GetType().Assembly.GetName().Version.ToString(2);
    }

    /// <summary>
    /// Fixed values, unlike Xamarin.Essentials, which reports the phone's own maker, model and
    /// Android version.
    /// </summary>
    public static class DeviceInfo
    {
        public static string Manufacturer => "Stand-in";

        public static string Model => "Phone";

        public static Version Version => new Version(10, 0);
    }

    public enum DistanceUnits
    {
        Kilometers = 0,
        Miles = 1
    }

    public class Location
    {
        private const double EarthRadiusKm = 6371;

        /// <summary>Great-circle distance by the haversine formula.</summary>
        public static double CalculateDistance(double latitudeStart, double longitudeStart, double latitudeEnd,
            double longitudeEnd, DistanceUnits units)
        {
            double Radians(double degrees) => degrees * Math.PI / 180;

            var dLat = Radians(latitudeEnd - latitudeStart);
            var dLon = Radians(longitudeEnd - longitudeStart);
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                    Math.Cos(Radians(latitudeStart)) * Math.Cos(Radians(latitudeEnd)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            var km = EarthRadiusKm * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return units == DistanceUnits.Miles ? km * 0.621371192 : km;
        }
    }
}
