/*
 * Base view model for MainViewModel and SettingsViewModel. It loads settings, odometers and
 * maximum speed from preferences, turns GPS fixes into speed, bearing and distance, and shows a
 * wall clock and the chronometer as text. InitAsync must run before the display updates: it fills
 * properties, attaches the chronometer listener, starts the clock timer and resumes a chronometer
 * left running. DeInit detaches the clock and chronometer listeners but leaves the chronometer
 * counting.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using RallyTripmeter.Models;
using RallyTripmeter.Services;
using RallyTripmeter.Triggers;
using RallyTripmeter.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace RallyTripmeter.ViewModels
{
    public class AbstractViewModel : BaseViewModel
    {
        protected IChronometerService ChronometerService;
        protected IGpsService GpsService;
        /// <summary>
        /// Last fix that counted as moving; the next distance is measured from it.
        /// </summary>
        private GpsData _previousGpsData;

        /// <summary>
        /// Refreshes Clock once a second; started in InitAsync and stopped in DeInit.
        /// </summary>
        private readonly Timer _clockTimerUpdate;

        private bool _isCapBlinking;
        private bool _isGpsReady;

        private double _totalOdometer;
        private double _resettableOdometer;
        private double _maxSpeed;

        private double? _bearing;
        private double _speed;
        private double _odometer;
        private UnitType _unitType;

        private string _clock;
        private string _chronometer;

        private bool _isClockVisible;
        private bool _isSecondsOnClockVisible;
        private bool _isChronometerVisible;
        private bool _enableCap;
        private bool _enableSpeed;
        private bool _enableSatellites;
        private OdometerFormat _odometerFormat;
        private OdometerResetMode _odometerResetMode;

        private bool _isTimerStarted;

        protected AbstractViewModel()
        {
            ChronometerService = ServiceContainer.Resolve<IChronometerService>();
            // This is the service's in-memory state; InitAsync refreshes it after resuming the
            // stored state.
            IsTimerStarted = ChronometerService.IsRunning;
            GpsService = ServiceContainer.Resolve<IGpsService>();
            _clockTimerUpdate = new Timer(1000) {AutoReset = true};
        }

        #region P :: Abstract properties

        public bool IsCapBlinking
        {
            get => _isCapBlinking;
            set => RaiseAndUpdate(ref _isCapBlinking, value);
        }

        public bool IsGpsReady
        {
            get => _isGpsReady;
            set
            {
                RaiseAndUpdate(ref _isGpsReady, value);
                // IsGpsNotReady is computed, so its change is raised here; the GPS blink trigger
                // watches it.
                Raise(nameof(IsGpsNotReady));
            }
        }

        public bool IsGpsNotReady => !IsGpsReady;

        public double TotalOdometer
        {
            get => _totalOdometer;
            set => RaiseAndUpdate(ref _totalOdometer, value, nameof(TotalOdometer), true);
        }

        public double ResettableOdometer
        {
            get => _resettableOdometer;
            set => RaiseAndUpdate(ref _resettableOdometer, value, nameof(ResettableOdometer), true);
        }

        public double MaxSpeed
        {
            get => _maxSpeed;
            set => RaiseAndUpdate(ref _maxSpeed, value, nameof(MaxSpeed), true);
        }

        public double? Bearing
        {
            get => _bearing;
            set => RaiseAndUpdate(ref _bearing, value);
        }

        public double Speed
        {
            get => _speed;
            set => RaiseAndUpdate(ref _speed, value, nameof(Speed), true);
        }

        public double Odometer
        {
            get => _odometer;
            set => RaiseAndUpdate(ref _odometer, value, nameof(Odometer), true);
        }

        public UnitType UnitType
        {
            get => _unitType;
            set => RaiseAndUpdate(ref _unitType, value);
        }

        public string Clock
        {
            get => _clock;
            set => RaiseAndUpdate(ref _clock, value);
        }

        public string Chronometer
        {
            get => _chronometer;
            set => RaiseAndUpdate(ref _chronometer, value);
        }

        public bool IsClockVisible
        {
            get => _isClockVisible;
            set
            {
                Preferences.Set("pref_is_clock_visible", value);
                RaiseAndUpdate(ref _isClockVisible, value, nameof(IsClockVisible), true);
            }
        }

        public bool IsSecondsOnClockVisible
        {
            get => _isSecondsOnClockVisible;
            set
            {
                Preferences.Set("pref_is_seconds_clock_visible", value);
                RaiseAndUpdate(ref _isSecondsOnClockVisible, value, nameof(IsSecondsOnClockVisible), true);
            }
        }

        public bool IsChronometerVisible
        {
            get => _isChronometerVisible;
            set
            {
                Preferences.Set("pref_is_chronometer_visible", value);
                RaiseAndUpdate(ref _isChronometerVisible, value, nameof(IsChronometerVisible), true);
            }
        }

        public bool EnableCap
        {
            get => _enableCap;
            set
            {
                Preferences.Set("pref_enable_cap", value);
                RaiseAndUpdate(ref _enableCap, value, nameof(EnableCap), true);
            }
        }

        public bool EnableSpeed
        {
            get => _enableSpeed;
            set
            {
                Preferences.Set("pref_enable_speed", value);
                RaiseAndUpdate(ref _enableSpeed, value, nameof(EnableSpeed), true);
            }
        }

        public bool EnableSatellites
        {
            get => _enableSatellites;
            set
            {
                Preferences.Set("pref_enable_satellites", value);
                RaiseAndUpdate(ref _enableSatellites, value, nameof(EnableSatellites), true);
            }
        }

        public OdometerFormat OdometerFormat
        {
            get => _odometerFormat;
            set => RaiseAndUpdate(ref _odometerFormat, value, nameof(OdometerFormat), true);
        }

        public OdometerResetMode OdometerResetMode
        {
            get => _odometerResetMode;
            set => RaiseAndUpdate(ref _odometerResetMode, value);
        }

        public bool IsTimerStarted
        {
            get => _isTimerStarted;
            set
            {
                RaiseAndUpdate(ref _isTimerStarted, value);
                // IsTimerStopped is computed, so its change has to be raised alongside.
                Raise(nameof(IsTimerStopped));
            }
        }

        public bool IsTimerStopped => !_isTimerStarted;

        #endregion

        public override async Task InitAsync()
        {
            await base.InitAsync().ConfigureAwait(false);

            // The setup runs on a thread-pool task, so the setters raise change notifications off
            // the UI thread. Setters such as EnableCap and IsClockVisible also write each loaded
            // value straight back to preferences.
            await Task.Factory.StartNew(() =>
            {
                // Settings gets
                EnableCap = Preferences.Get("pref_enable_cap", true);
                EnableSpeed = Preferences.Get("pref_enable_speed", true);
                EnableSatellites = Preferences.Get("pref_enable_satellites", false);
                // Enums are stored as ints; missing keys fall back to Metrics, OneDecimal and
                // Menu.
                UnitType = (UnitType) (Preferences.Get("pref_unit_type", (int) UnitType.Metrics));
                OdometerFormat =
                    (OdometerFormat) (Preferences.Get("pref_odometer_format", (int) OdometerFormat.OneDecimal));
                OdometerResetMode =
                    (OdometerResetMode) (Preferences.Get("pref_odometer_reset_mode",
                        (int) OdometerResetMode.Menu));

                TotalOdometer = Preferences.Get("pref_total_odometer", 0.0);
                ResettableOdometer = Preferences.Get("pref_resettable_odometer", 0.0);
                MaxSpeed = Preferences.Get("pref_max_speed", 0.0);
                Odometer = Preferences.Get("pref_odometer", 0.0);

                IsClockVisible = Preferences.Get("pref_is_clock_visible", true);
                IsSecondsOnClockVisible = Preferences.Get("pref_is_seconds_clock_visible", false);
                IsChronometerVisible = Preferences.Get("pref_is_chronometer_visible", true);

                // Showing the stored total fills the display before the first chronometer tick.
                ChronometerUpdateHandler(this,
                    TimeSpan.FromTicks(Preferences.Get("pref_chronometer_timespan", default(long))));

                Raise(nameof(Speed));
                Raise(nameof(Bearing));

                // Subscribing before Resume matters, because Resume's immediate tick goes through
                // ChronometerHandler and would otherwise be missed.
                ChronometerService.ChronometerHandler += ChronometerUpdateHandler;

                _clockTimerUpdate.Elapsed += UpdateClockHandler;
                _clockTimerUpdate.Start();

                ChronometerService.Resume();
                // Reads back whether Resume restarted the chronometer, so the start and stop
                // bindings match it.
                IsTimerStarted = ChronometerService.IsRunning;
            });
        }

        /// <summary>
        /// Keeps the trip odometer and its stored value in step; used by GPS updates and by the
        /// manual steps and resets in MainViewModel.
        /// </summary>
        protected void UpdateOdometer(double value)
        {
            Odometer = value;
            Preferences.Set("pref_odometer", Odometer);
        }

        /// <summary>
        /// Bearing is blanked and speed zeroed, while all odometers keep their values.
        /// </summary>
        protected void ClearWhenGpsNotReady()
        {
            IsCapBlinking = true;
            Bearing = null;
            Speed = 0;
        }

        /// <summary>
        /// A fix counts only when GPS is ready and speed is above 3.6. Otherwise speed shows 0 and
        /// neither distance nor _previousGpsData changes, so the next moving fix measures from the
        /// last moving one.
        /// </summary>
        protected void GpsDataHandler(object sender, GpsData gpsData)
        {
            if (!IsGpsReady)
            {
                ClearWhenGpsNotReady();
                return;
            }

            if (gpsData.Speed <= 3.6)
            {
                IsCapBlinking = true;
                Speed = 0;
                return;
            }

            IsCapBlinking = false;
            Bearing = gpsData.Bearing;
            Speed = gpsData.Speed;
            // MaxSpeed only grows and is kept in the same units as gpsData.Speed.
            MaxSpeed = Speed <= MaxSpeed ? MaxSpeed : Speed;
            Preferences.Set("pref_max_speed", MaxSpeed);

            // With no previous fix both points are the current one, so the first moving fix adds 0
            // km.
            var distance = Location.CalculateDistance(_previousGpsData?.Latitude ?? gpsData.Latitude,
                _previousGpsData?.Longitude ?? gpsData.Longitude,
                gpsData.Latitude, gpsData.Longitude,
                DistanceUnits.Kilometers);

            TotalOdometer += distance;
            ResettableOdometer += distance;

            // Example of the wrap below: 998.8 plus 0.3 gives 999.1, stored as 0.1. TotalOdometer
            // and ResettableOdometer never wrap.
            var odometerReadjusted = Odometer + distance;

            // If odometer is more than 999 km, restart odometer at 0 km in order to avoid screen layout problems :-(
            UpdateOdometer(odometerReadjusted <= 999 ? odometerReadjusted : odometerReadjusted - 999);

            Console.WriteLine($"THREAD NAME :: {System.Threading.Thread.CurrentThread.Name}");

            Preferences.Set("pref_total_odometer", TotalOdometer);
            Preferences.Set("pref_resettable_odometer", ResettableOdometer);

            // Advances only after a moving fix has been counted.
            _previousGpsData = gpsData;
        }

        private void UpdateClockHandler(object sender, ElapsedEventArgs e)
        {
            // Runs on the timer's thread; Clock stays null until the first tick, one second after
            // InitAsync.
            Clock = DateTime.Now.ToString(IsSecondsOnClockVisible ? "HH:mm:ss" : "HH:mm");
        }

        protected void ChronometerUpdateHandler(object sender, TimeSpan timeSpan)
        {
            // Hours come from TotalHours, so they pass 24 instead of rolling over: 26 h 5 min 3 s
            // reads "26:05:03". The "0#" format pads each field to two digits.
            Chronometer = $"{(int) timeSpan.TotalHours:0#}:{timeSpan.Minutes:0#}:{timeSpan.Seconds:0#}";
        }

        /// <summary>
        /// Each read creates a new Command. The flag is set before the service call, so bindings
        /// switch at once.
        /// </summary>
        public ICommand StartTimerCommand => new Command(() =>
        {
            IsTimerStarted = true;
            ChronometerService.Start();
        });

        public ICommand StopTimerCommand => new Command(() =>
        {
            IsTimerStarted = false;
            ChronometerService.Stop();
        });

        /// <summary>
        /// Reset also stops the chronometer, so the state goes to stopped.
        /// </summary>
        public ICommand ResetTimerCommand => new Command(() =>
        {
            IsTimerStarted = false;
            ChronometerService.Reset();
        });

        /// <summary>
        /// MainViewModel extends this and calls the base first.
        /// </summary>
        public virtual void DeInit()
        {
            _clockTimerUpdate.Elapsed -= UpdateClockHandler;
            _clockTimerUpdate.Stop();

            ChronometerService.ChronometerHandler -= ChronometerUpdateHandler;
        }
    }
}
