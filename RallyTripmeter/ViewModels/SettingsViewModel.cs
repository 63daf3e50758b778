/*
 * Backs the settings screen. Each command parses its string parameter into an enum, sets the
 * matching property and stores it as an int preference. It then asks bindings to reread the values
 * that depend on it. Reset commands zero one stored value and its property, and InitAsync adds
 * orientation and reset mode to the base settings.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using RallyTripmeter.Models;
using RallyTripmeter.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace RallyTripmeter.ViewModels
{
    public class SettingsViewModel : AbstractViewModel
    {
        private readonly IOrientationService _orientationService;
        private Orientation _orientation;

        public SettingsViewModel()
        {
            _orientationService = ServiceContainer.Resolve<IOrientationService>();
        }

        public Orientation Orientation
        {
            get => _orientation;
            set => RaiseAndUpdate(ref _orientation, value);
        }

        public ICommand OnOdometerFormatChanged => new Command<string>(parameter =>
        {
            // If the parameter does not parse, Enum.TryParse leaves the enum's zero value, which
            // is then selected and stored.
            Enum.TryParse(parameter, out OdometerFormat odometerFormat);
            OdometerFormat = odometerFormat;
            Preferences.Set("pref_odometer_format", (int) odometerFormat);
            // Re-raising Odometer makes bindings reread it under the new format.
            Raise(nameof(Odometer));
        });

        public ICommand OnOrientationChanged => new Command<string>(parameter =>
        {
            Enum.TryParse(parameter, out Orientation orientation);
            Orientation = orientation;
            Preferences.Set("pref_orientation", (int) orientation);
            // The choice is applied to the device right away as well as stored.
            _orientationService.SetOrientation(orientation);
        });

        public void OnIsChronometerVisibleChanged(bool isVisible)
        {
            // Hiding the chronometer stops it; showing it again does not restart it.
            if (!isVisible)
            {
                StopTimerCommand.Execute(null);
            }
        }

        public ICommand OnResetModeChanged => new Command<string>(parameter =>
        {
            Enum.TryParse(parameter, out OdometerResetMode odometerResetMode);
            OdometerResetMode = odometerResetMode;
            Preferences.Set("pref_odometer_reset_mode", (int) odometerResetMode);
        });

        public ICommand OnUnitTypeChanged => new Command<string>(parameter =>
        {
            Enum.TryParse(parameter, out UnitType type);
            UnitType = type;
            Preferences.Set("pref_unit_type", (int) type);
            // Stored values are not converted; raising each distance and speed property lets
            // bindings reread them under the new unit.
            Raise(nameof(TotalOdometer));
            Raise(nameof(ResettableOdometer));
            Raise(nameof(MaxSpeed));
            Raise(nameof(Odometer));
            Raise(nameof(Speed));
        });

        public ICommand ResetResettableOdometer => new Command(() =>
        {
            Preferences.Set("pref_resettable_odometer", 0.0);
            ResettableOdometer = 0.0;
        });

        public ICommand ResetTripOdometer => new Command(() =>
        {
            // Clears only the trip odometer, the value that wraps at 999 and is stepped by the
            // volume buttons.
            Preferences.Set("pref_odometer", 0.0);
            Odometer = 0.0;
        });

        public ICommand ResetMaxSpeed => new Command(() =>
        {
            Preferences.Set("pref_max_speed", 0.0);
            MaxSpeed = 0.0;
        });

        public override async Task InitAsync()
        {
            await base.InitAsync().ConfigureAwait(false);

            await Task.Factory.StartNew(() =>
            {
                Orientation = (Orientation) (Preferences.Get("pref_orientation",
                    ((int) Orientation.Portrait)));
                OdometerResetMode = (OdometerResetMode) (Preferences.Get("pref_odometer_reset_mode",
                    ((int) OdometerResetMode.Menu)));
            });
        }
    }
}
