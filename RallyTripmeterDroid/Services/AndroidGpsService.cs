/*
 * Feeds IGpsService from Android's LocationManager. RequestGpsListening subscribes this object to
 * GPS location updates and registers a GNSS status callback, and RemoveGpsListening drops both.
 * Each location becomes a GpsData, with speed converted from m/s and the bearing kept only when
 * the fix has one. Each satellite status becomes a GpsStatus counting the satellites used in the
 * fix. A disabled provider raises a not-ready status.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using RallyTripmeter.Models;
using RallyTripmeter.Services;
using RallyTripmeter.Utils;

namespace RallyTripmeter.Droid.Services
{
    /// <summary>
    /// Location fixes and satellite status from the GPS provider.
    /// </summary>
    public class AndroidGpsService : Java.Lang.Object, IGpsService, ILocationListener
    {
        public event EventHandler<GpsData> GpsDataHandler;
        public event EventHandler<GpsStatus> GpsStatusHandler;

        private readonly LocationManager _locationManager;
        private readonly GnssStatusCallback _gnssStatusCallback;

        public AndroidGpsService(Activity activity)
        {
            _locationManager = (LocationManager) activity.GetSystemService(Context.LocationService);
            // Made once, so that the same instance that was registered is the one unregistered.
            _gnssStatusCallback = new GnssStatusCallback(this);
        }

        /// <summary>
        /// Throws when the GPS provider is off, so that the caller can offer the location settings.
        /// </summary>
        public Task RequestGpsListening()
        {
            if (!_locationManager.IsProviderEnabled(LocationManager.GpsProvider))
            {
                throw new InvalidOperationException("The GPS provider is off.");
            }

            // Asks for fixes about every 1000 ms with no minimum distance between them, so a
            // stopped car still reports fixes.
            _locationManager.RequestLocationUpdates(LocationManager.GpsProvider, 1000, 0, this);
            _locationManager.RegisterGnssStatusCallback(_gnssStatusCallback);
            return Task.CompletedTask;
        }

        public Task RemoveGpsListening()
        {
            _locationManager.RemoveUpdates(this);
            _locationManager.UnregisterGnssStatusCallback(_gnssStatusCallback);
            return Task.CompletedTask;
        }

        public void OnLocationChanged(Location location)
        {
            // Android gives Speed in metres per second as a float; GpsData holds km/h.
            GpsDataHandler?.Invoke(this, new GpsData
            {
                Latitude = location.Latitude,
                Longitude = location.Longitude,
                Speed = ((double) location.Speed).MsTokmh(),
                Bearing = location.HasBearing ? location.Bearing : (double?) null
            });
        }

        public void OnProviderDisabled(string provider)
        {
            // Only IsReady is set, so both satellite counts stay 0.
            GpsStatusHandler?.Invoke(this, new GpsStatus { IsReady = false });
        }

        /// <summary>
        /// Enabling the provider raises nothing; readiness returns with the next satellite status
        /// that has a satellite used in the fix.
        /// </summary>
        public void OnProviderEnabled(string provider)
        {
        }

        public void OnStatusChanged(string provider, Availability status, Bundle extras)
        {
        }

        private class GnssStatusCallback : GnssStatus.Callback
        {
            private readonly AndroidGpsService _service;

            public GnssStatusCallback(AndroidGpsService service)
            {
                _service = service;
            }

            /// <summary>
            /// Ready while satellites are used in the fix.
            /// </summary>
            public override void OnSatelliteStatusChanged(GnssStatus status)
            {
                // UsedInFix takes a satellite index, so it serves as the predicate over indexes 0
                // to SatelliteCount - 1. For example, 12 satellites seen with 7 used gives 7 fixed
                // of 12, and ready.
                var fixedCount = Enumerable.Range(0, status.SatelliteCount).Count(status.UsedInFix);

                // The nested class raises the outer service's event and passes the service as
                // sender.
                _service.GpsStatusHandler?.Invoke(_service, new GpsStatus
                {
                    IsReady = fixedCount > 0,
                    SatellitesFixedCount = fixedCount,
                    SatellitesCount = status.SatelliteCount
                });
            }
        }
    }
}
