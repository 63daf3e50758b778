/*
 * Builds the app's root navigation, a black NavigationPage around MainPage, and ties the app
 * lifecycle to device services. On start and resume it keeps the screen awake; on sleep it pauses
 * the chronometer and lets the screen turn off. The orientation and chronometer services are
 * resolved from ServiceContainer once in the constructor and reused by every lifecycle handler.
 */
using RallyTripmeter.Pages;
using RallyTripmeter.Services;
using Xamarin.Forms;

namespace RallyTripmeter
{
    public partial class App
    {
        private readonly IOrientationService _orientationService;
        private readonly IChronometerService _chronometerService;
        public App()
        {
            // Both services are resolved before InitializeComponent, so they are available to all
            // later lifecycle callbacks.
            _orientationService = ServiceContainer.Resolve<IOrientationService>();
            _chronometerService = ServiceContainer.Resolve<IChronometerService>();

            InitializeComponent();

            var initialPage = new NavigationPage(new MainPage()) {BarBackgroundColor = Xamarin.Forms.Color.Black};
            initialPage.BackgroundColor = Xamarin.Forms.Color.Black;
            initialPage.BarTextColor = Xamarin.Forms.Color.White;

            MainPage = initialPage;
        }

        protected override void OnStart()
        {
            // Handle when your app starts
            System.Console.WriteLine("IOS:: OnStart");
            Xamarin.Essentials.DeviceDisplay.KeepScreenOn = true;
            // The saved orientation is stored as an int under "pref_orientation"; when none is
            // saved, 0 is cast to Models.Orientation.
            _orientationService.SetOrientation((Models.Orientation) Xamarin.Essentials.Preferences.Get("pref_orientation", default (int)));
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
            System.Console.WriteLine("IOS:: OnSleep");
            _chronometerService.Stop(true); //Pause to prevent error alerting from bkgrd
            Xamarin.Essentials.DeviceDisplay.KeepScreenOn = false;
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
            System.Console.WriteLine("IOS:: OnResume");
            Xamarin.Essentials.DeviceDisplay.KeepScreenOn = true;
            // Resumes the chronometer that OnSleep paused.
            _chronometerService.Resume();
        }
    }
}
