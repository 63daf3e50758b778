// Stand-in for Android.Locations: the phone's GPS provider, fed by stubs/Device.
using System.Collections.Generic;
using Android.OS;

namespace Android.Locations
{
    public enum Availability
    {
        OutOfService = 0,
        TemporarilyUnavailable = 1,
        Available = 2
    }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    public class Location : Java.Lang.Object
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>Speed in m/s.</summary>
        public float Speed { get; set; }
        public float Bearing { get; set; }
        public bool HasBearing { get; set; }
    }

    public class GnssStatus : Java.Lang.Object
    {
        private readonly bool[] _usedInFix;

        public GnssStatus(bool[] usedInFix)
        {
            _usedInFix = usedInFix;
        }

        public int SatelliteCount => _usedInFix.Length;

        public bool UsedInFix(int satelliteIndex) => _usedInFix[satelliteIndex];

        public abstract class Callback : Java.Lang.Object
        {
            public virtual void OnSatelliteStatusChanged(GnssStatus status)
            {
            }
        }
    }

    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        internal static readonly LocationManager Instance = new LocationManager();

        private readonly List<ILocationListener> _listeners = new List<ILocationListener>();
        private readonly List<GnssStatus.Callback> _callbacks = new List<GnssStatus.Callback>();
        private bool _enabled = true;

        /// <summary>
        /// The provider argument is ignored, unlike Android, which answers for each provider
        /// separately.
        /// </summary>
        public bool IsProviderEnabled(string provider) => _enabled;

        /// <summary>
        /// The provider, minimum time and minimum distance are ignored here, so every fix goes to
        /// every listener, while Android uses the two minimums to space out updates.
        /// </summary>
        public void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener)
        {
            if (!_listeners.Contains(listener))
                _listeners.Add(listener);
        }

        public void RemoveUpdates(ILocationListener listener) => _listeners.Remove(listener);

        /// <summary>
        /// Always returns true, whereas Android returns false when the callback cannot be
        /// registered.
        /// </summary>
        public bool RegisterGnssStatusCallback(GnssStatus.Callback callback)
        {
            if (!_callbacks.Contains(callback))
                _callbacks.Add(callback);
            return true;
        }

        public void UnregisterGnssStatusCallback(GnssStatus.Callback callback) => _callbacks.Remove(callback);

        internal void Fix(Location location)
        {
            foreach (var listener in _enabled ? _listeners.ToArray() : new ILocationListener[0])
                listener.OnLocationChanged(location);
        }

        internal void Satellites(GnssStatus status)
        {
            foreach (var callback in _enabled ? _callbacks.ToArray() : new GnssStatus.Callback[0])
                callback.OnSatelliteStatusChanged(status);
        }

        internal void Switch(bool enabled)
        {
            _enabled = enabled;
            foreach (var listener in _listeners.ToArray())
            {
                if (enabled)
                    listener.OnProviderEnabled(GpsProvider);
                else
                    listener.OnProviderDisabled(GpsProvider);
            }
        }

        /// <summary>A new phone: the provider on, nobody listening.</summary>
        internal void Reset()
        {
            _enabled = true;
            _listeners.Clear();
            _callbacks.Clear();
        }
    }
}
