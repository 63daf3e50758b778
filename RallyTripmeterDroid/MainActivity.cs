/*
 * Connects Android-specific services to the shared app, initializes Xamarin.Forms and its plugins,
 * then loads the App. It also intercepts hardware keys. Back goes to OnBackPressed. Volume up and
 * down presses and releases go to one AndroidVolumeService instance, the same one given to
 * Bootstrap, so shared code sees those key events.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

using Xamarin.Forms;
using RallyTripmeter.Services;
using RallyTripmeter.Droid.Services;
using Android.Provider;

namespace RallyTripmeter.Droid
{
    [Activity(Label = "Rally Tripmeter", Icon = "@drawable/logo_launch", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, Theme = "@style/MainTheme")]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Created in OnCreate and handed to Bootstrap by a lambda that returns this field instead
        /// of building a new object, so the key handlers and shared code share one instance.
        /// </summary>
        private AndroidVolumeService _volumeService;
        /// <summary>
        /// Set by the first key down and cleared by any key up. While it is set, further key downs
        /// are swallowed, including the auto-repeat of a held key.
        /// </summary>
        private bool _isPressingKey;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Both layouts are assigned before base.OnCreate so the base activity uses them.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            Android.Util.Log.Debug("RALLYTRIPMETER", "Main Started");
            base.OnCreate(savedInstanceState);

            _volumeService = new AndroidVolumeService();
            Bootstrap.Begin(() => new AndroidGpsService(this),
                            () => new AndroidApplicationService(this),
                            () => _volumeService,
                            () => new AndroidOrientationService(this),
                            () => new AndroidDeviceLoggerService());

            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Plugin.InputKit.Platforms.Droid.Config.Init(this, savedInstanceState);
            CarouselView.FormsPlugin.Droid.CarouselViewRenderer.Init();
            Acr.UserDialogs.UserDialogs.Init(this);
            Forms9Patch.Droid.Settings.Initialize(this, null);

            LoadApplication(new App());
        }

        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (_isPressingKey)
                return true; //ignore all other keystrokes

            // Set for every key, handled or not, so holding any key blocks others until it is
            // released.
            _isPressingKey = true;
            switch (keyCode)
            {
                case Keycode.Back:
                    OnBackPressed();
                    return true;
                case Keycode.VolumeDown:
                    _volumeService.OnStartVolumeDown();
                    return true;
                case Keycode.VolumeUp:
                    _volumeService.OnStartVolumeUp();
                    return true;
            }
            // Keys other than Back and volume fall through to the base handler.
            return base.OnKeyDown(keyCode, e);
        }

        public override bool OnKeyUp(Keycode keyCode, KeyEvent e)
        {
            // For example, holding Volume Up calls OnStartVolumeUp once, the repeats return true
            // without calling it again, and the release calls OnEndVolumeUp.
            _isPressingKey = false;
            switch (keyCode)
            {
                case Keycode.VolumeUp:
                    _volumeService.OnEndVolumeUp();
                    return true;
                case Keycode.VolumeDown:
                    _volumeService.OnEndVolumeDown();
                    return true;
            }

            return base.OnKeyUp(keyCode, e);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Essentials receives the result before the base handler runs.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }


    }
}
