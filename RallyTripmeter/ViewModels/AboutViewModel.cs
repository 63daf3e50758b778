/*
 * Gathers the app version, screen size and device make for the About page, and keeps the portrait
 * and landscape flags in step with the main display. InitAsync fills these values and subscribes
 * to display changes. DeInit must be called afterwards to remove that handler, because the static
 * event otherwise keeps a reference to this view model.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RallyTripmeter.ViewModels
{
    /// <summary>
    /// View model for the <see cref="Pages.About"/>.
    /// </summary>
    public class AboutViewModel : BaseViewModel
    {
        #region Fields
        private string _version;
        private string _deviceDimensions;
        private string _deviceBrand;
        private bool _isPortrait;
        #endregion

        /// <summary>
        /// The bound parameter must be an absolute URL string, since the Uri constructor throws on
        /// a relative or malformed one.
        /// </summary>
        public ICommand LinkCommand => new Command<string>((url) => Launcher.OpenAsync(new Uri(url)));

        public string Version { get => _version; set => RaiseAndUpdate(ref _version, value); }

        public string DeviceDimensions { get => _deviceDimensions; set => RaiseAndUpdate(ref _deviceDimensions, value); }

        public string DeviceBrand { get => _deviceBrand; set => RaiseAndUpdate(ref _deviceBrand, value); }

        /// <summary>
        /// IsLandscape is computed from this field, so its change notification is raised here by
        /// hand.
        /// </summary>
        public bool IsPortrait { get => _isPortrait; set { RaiseAndUpdate(ref _isPortrait, value); Raise(nameof(IsLandscape));  } }

        public bool IsLandscape => !IsPortrait;

        public override async Task InitAsync()
        {
            await base.InitAsync();

            Version = AppInfo.VersionString;
            // Height comes first, then width, then density. For example, 1920, 1080 and 2.625 give
            // 1920x1080-2.625.
            DeviceDimensions = $"{DeviceDisplay.MainDisplayInfo.Height}x{DeviceDisplay.MainDisplayInfo.Width}-{DeviceDisplay.MainDisplayInfo.Density}";
            DeviceBrand = $"{DeviceInfo.Manufacturer} {DeviceInfo.Model} {DeviceInfo.Version}";

            DeviceDisplay.MainDisplayInfoChanged += OnOrientationChanged;
            RefreshOrientation();
        }

        public void DeInit()
        {
            DeviceDisplay.MainDisplayInfoChanged -= OnOrientationChanged;
        }

        private void RefreshOrientation()
        {
            // Landscape, square and unknown orientations all count as not portrait.
            IsPortrait = (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait);
        }

        private void OnOrientationChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            RefreshOrientation();
        }
    }
}
