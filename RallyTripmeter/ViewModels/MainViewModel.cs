/*
 * Drives the main trip screen: GPS status and fixes set readiness, satellite counts and odometers.
 * Held volume buttons step the trip odometer up or down at a rising rate. A trip reset runs at
 * once or after three seconds, depending on the stored reset mode. GPS handlers are attached in
 * the constructor and removed in Dispose; InitAsync attaches the timer handlers and requests GPS,
 * DeInit detaches them, and volume handlers attach through EnableIncrementVolumeButtons.
 */
using System;

using System.Threading.Tasks;
using System.Timers;
using Acr.UserDialogs;
using RallyTripmeter.Models;
using RallyTripmeter.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RallyTripmeter.ViewModels
{
    public class MainViewModel : AbstractViewModel, IDisposable
    {
        #region P :: Attributes

        private string _satellitesData = "0/0";

        private bool _isTripResetting;

        /// <summary>
        /// One-shot three-second timer behind the delayed reset.
        /// </summary>
        private readonly Timer _resetTimer;
        /// <summary>
        /// Keeps stepping the odometer while a volume button is held; its interval shrinks as the
        /// hold goes on.
        /// </summary>
        private readonly Timer _timer;

        /// <summary>
        /// Acceleration state: speed mode k means 2^k steps per second, _intervalCounter counts
        /// steps within the mode, and _timerTicks holds 2^k.
        /// </summary>
        private int _currentIntervalSpeedMode;
        private int _intervalCounter;
        private int _timerTicks;

        private bool _incrementing;

        private readonly IVolumeService _volumeService;
        private readonly IApplicationService _appService;

        #endregion

        #region PROPERTIES

        public bool IsTripResetting
        {
            get => _isTripResetting;
            set => RaiseAndUpdate(ref _isTripResetting, value);
        }

        /// <summary>
        /// Derived from OdometerResetMode, so InitAsync raises it once the base has loaded that
        /// mode.
        /// </summary>
        public bool IsTripResetMenuEnable => OdometerResetMode == OdometerResetMode.Menu;

        public string SatellitesData
        {
            get => _satellitesData;
            set => RaiseAndUpdate(ref _satellitesData, value);
        }

        #endregion

        public MainViewModel()
        {
            _volumeService = ServiceContainer.Resolve<IVolumeService>();
            _appService = ServiceContainer.Resolve<IApplicationService>();

            _resetTimer = new Timer
            {
                AutoReset = false,
                Interval = 3000
            };

            _timer = new Timer
            {
                AutoReset = true,
                Interval = 1000
            };

            GpsService.GpsStatusHandler += GpsStatusHandler;
            GpsService.GpsDataHandler += GpsDataHandler;
        }

        public void EnableIncrementVolumeButtons()
        {
            // One handler serves all four events: direction comes from args.Increment, and press
            // or release from args.Start.
            _volumeService.StartVolumeDown += OnUserOdometerChanged;
            _volumeService.EndVolumeDown += OnUserOdometerChanged;
            _volumeService.StartVolumeUp += OnUserOdometerChanged;
            _volumeService.EndVolumeUp += OnUserOdometerChanged;
        }

        public void DisableIncrementVolumeButtons()
        {
            _volumeService.StartVolumeDown -= OnUserOdometerChanged;
            _volumeService.EndVolumeDown -= OnUserOdometerChanged;
            _volumeService.StartVolumeUp -= OnUserOdometerChanged;
            _volumeService.EndVolumeUp -= OnUserOdometerChanged;
        }

        public override async Task InitAsync()
        {
            await base.InitAsync();

            Raise(nameof(IsTripResetMenuEnable));

            _resetTimer.Elapsed += ResetOdometerTimeHandler;
            _timer.Elapsed += IncrementTimeHandler;

            try
            {
                await GpsService.RequestGpsListening();
            }
            catch (Exception)
            {
                // Any failure to start GPS listening shows this dialog; confirming opens the
                // device settings.
                if (await UserDialogs.Instance.ConfirmAsync("Rally Tripmeter could not get your GPS location. Please make sure that you have access to your GPS provider on this device and Rally Tripmeter has permission to access your location (check the settings option, below)", "No GPS access", "Settings"))
                {
                    _appService.GoToDeviceSettings();
                }
            }
        }

        public override void DeInit()
        {
            base.DeInit();

            DisableIncrementVolumeButtons();

            _resetTimer.Elapsed -= ResetOdometerTimeHandler;
            _timer.Elapsed -= IncrementTimeHandler;
        }

        public void Exit()
        {
            GpsService.RemoveGpsListening();
            // Passing true keeps a running chronometer flagged as running, so the next launch
            // resumes it and counts the time spent closed.
            ChronometerService.Stop(true);
            _appService.CloseApplication();
        }

        public void OnUserOdometerReset(bool reset)
        {
            IsTripResetting = false;
            // Every call first cancels a pending delayed reset; with false that is all it does.
            _resetTimer.Stop();

            if (!reset)
            {
                return;
            }

            // The mode is read from preferences, not from the property. Delayed shows
            // IsTripResetting and resets when the one-shot timer fires. Menu and Immediate reset
            // at once, and other values do nothing.
            switch ((OdometerResetMode) Preferences.Get("pref_odometer_reset_mode",
                (int) OdometerResetMode.Menu))
            {
                case OdometerResetMode.Delayed:
                    IsTripResetting = true;
                    _resetTimer.Start();
                    break;
                case OdometerResetMode.Menu:
                    ResetOdometerTimeHandler(this, null);
                    break;
                case OdometerResetMode.Immediate:
                    ResetOdometerTimeHandler(this, null);
                    break;
            }
        }

        public void OnUserOdometerChanged(object sender, IncrementOdometerArgs args)
        {
            // Every press or release restarts the acceleration at one step per second; a release
            // leaves the timer stopped.
            _timer.Stop();
            _timer.Interval = 1000;
            _currentIntervalSpeedMode = 0;
            _timerTicks = 0;
            _intervalCounter = 0;

            if (!args.Start)
            {
                return;
            }

            _incrementing = args.Increment;
            // One step is applied on the press itself, a second before the timer's first tick.
            IncrementOdometer();
            _timer.Start();
        }

        private void IncrementOdometer()
        {
            var step = OdometerFormat == OdometerFormat.OneDecimal ? 0.1 : 0.01;
            var newOdometer = _incrementing ? Odometer + step : Odometer - step;

            // A result below 0 or above 999 becomes 0; for example, 0.05 minus 0.1 gives 0.
            UpdateOdometer(newOdometer >= 0 && newOdometer <= 999 ? newOdometer : 0);
        }

        private void GpsStatusHandler(object sender, GpsStatus gpsStatus)
        {
            IsGpsReady = gpsStatus.IsReady;
            SatellitesData = $"{gpsStatus.SatellitesFixedCount}/{gpsStatus.SatellitesCount}";

            if (!IsGpsReady)
            {
                ClearWhenGpsNotReady();
            }
        }

        private void ResetOdometerTimeHandler(object sender, EventArgs args)
        {
            // Only the trip odometer is cleared; TotalOdometer and ResettableOdometer are kept.
            // When _resetTimer fires it, this runs on a thread-pool thread.
            UpdateOdometer(0);
            IsTripResetting = false;
        }

        private void IncrementTimeHandler(object sender, EventArgs args)
        {
            // Each mode k lasts 2^k ticks at 1000/2^k ms, about one second. Mode 0 ticks once at
            // 1000 ms, mode 1 twice at 500 ms and mode 2 four times at 250 ms. From mode 6 on it
            // stays at 64 steps per second, every 15.625 ms.
            _timerTicks = 1 << _currentIntervalSpeedMode;

            if (_currentIntervalSpeedMode < 6 && ++_intervalCounter == _timerTicks)
            {
                _currentIntervalSpeedMode++;
                _intervalCounter = 0;
            }

            _timer.Interval = 1000.0 / _timerTicks;
            IncrementOdometer();
        }

        public void Dispose()
        {
            GpsService.GpsStatusHandler -= GpsStatusHandler;

            GpsService.GpsDataHandler -= GpsDataHandler;
        }
    }
}
