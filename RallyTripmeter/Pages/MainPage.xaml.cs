/*
 * Runs the trip meter's main screen: binds a MainViewModel, turns the on-screen odometer buttons
 * into view-model calls and offers a toolbar menu. Press and release events become start and stop
 * signals, so a held button spans the time between them. On appearing, the page either shows the
 * tutorial once, based on a stored preference, or initialises the view model and enables
 * volume-button increments; disappearing disables them and calls DeInit. The menu lists options
 * from the view model's current state and sends the chosen label to the view model or to
 * navigation.
 */
using RallyTripmeter.Models;
using RallyTripmeter.Services;
using RallyTripmeter.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace RallyTripmeter.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(true)]
    public partial class MainPage : ContentPage
    {
        private readonly MainViewModel _viewModel = new MainViewModel();

        public MainPage()
        {
            InitializeComponent();

            // Set here because OnAppearing and the next line both log through this field.
            _logger = ServiceContainer.Resolve<IDeviceLoggerService>(false);
            _logger.Info("RALLYTRIPMETER", "Main Page CTOR");

            // The bindings and every button handler below share this one view-model instance.
            BindingContext = _viewModel;

            /*
             * adding trip's manual increment/decrement odometer
             */
            OdometerUp.Pressed += (sender, args) => _viewModel.OnUserOdometerChanged(this,
                new IncrementOdometerArgs {Start = true, Increment = true});
            // Each button sends Start true on press and false on release; Increment fixes the
            // direction, true for up and false for down.
            OdometerUp.Released += (sender, args) => _viewModel.OnUserOdometerChanged(this,
                new IncrementOdometerArgs { Start = false, Increment = true });
            OdometerDown.Pressed += (sender, args) => _viewModel.OnUserOdometerChanged(this,
                new IncrementOdometerArgs { Start = true, Increment = false });
            OdometerDown.Released += (sender, args) => _viewModel.OnUserOdometerChanged(this,
                new IncrementOdometerArgs { Start = false, Increment = false });

            // Press passes the negation of IsTripResetMenuEnable, e.g. false when that flag is
            // true; release always passes false.
            OdometerReset.Pressed += (sender, args) => _viewModel.OnUserOdometerReset(
                !_viewModel.IsTripResetMenuEnable);
            OdometerReset.Released += (sender, args) => _viewModel.OnUserOdometerReset(false);

            /*
             * add menu items
             */
            _menuMenuItem = new ToolbarItem("Menu", "ic_menu", Menu_OnClicked, ToolbarItemOrder.Primary);
            ToolbarItems.Add(_menuMenuItem);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            _logger.Info("RALLYTRIPMETER", "Main Page Appeared Started");

            // The preference defaults to true, so a fresh install shows the tutorial first.
            if (await Task.Factory.StartNew<bool>(() => Preferences.Get("pref_show_tutorial", true)))
            {
                // Returning here skips InitAsync on this appearance; when the tutorial is popped
                // the page appears again, finds the flag false and initialises.
                await GoToPage(new Tutorial());
                // The flag is cleared only after the push has completed.
                await Task.Factory.StartNew(() => Preferences.Set("pref_show_tutorial", false));
                return;
            }

            await _viewModel.InitAsync();

            _viewModel.EnableIncrementVolumeButtons();

            _logger.Info("RALLYTRIPMETER", "Main Page Appeared");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            _viewModel.DisableIncrementVolumeButtons();

            _viewModel.DeInit();
        }

        private async void Menu_OnClicked()
        {
            var buttons = new List<string>();

            // Items are shown in the order added; a stopped timer offers Start and Reset, a
            // running one only Stop.
            if (_viewModel.IsTripResetMenuEnable) buttons.Add(_tripResetMenuItem);
            if (_viewModel.IsChronometerVisible)
            {
                if (_viewModel.IsTimerStopped)
                {
                    buttons.Add(_chronoStartMenuItem);
                    buttons.Add(_chronoResetMenuItem);
                }
                else buttons.Add(_chronoStopMenuItem);
            }
            buttons.Add(_settingsMenuItem);
            buttons.Add(_helpMenuItem);
            buttons.Add(_exitMenuItem);
            // The tapped label is matched against the constants below; Cancel or a dismissed sheet
            // matches no case and does nothing.
            switch(await DisplayActionSheet(null, "Cancel", null, buttons.ToArray()))
            {
                case _tripResetMenuItem:
                    // Runs the view-model call through Task.Factory.StartNew and awaits it before
                    // the handler ends.
                    await Task.Factory.StartNew(() => _viewModel.OnUserOdometerReset(true));
                    break;
                case _chronoStartMenuItem:
                    await Task.Factory.StartNew(() => _viewModel.StartTimerCommand.Execute(null));
                    break;
                case _chronoStopMenuItem:
                    await Task.Factory.StartNew(() => _viewModel.StopTimerCommand.Execute(null));
                    break;
                case _chronoResetMenuItem:
                    await Task.Factory.StartNew(() => _viewModel.ResetTimerCommand.Execute(null));
                    break;
                case _settingsMenuItem:
                    await GoToPage(new Settings());
                    break;
                case _helpMenuItem:
                    await GoToPage(new Tutorial());
                    break;
                case _exitMenuItem:
                    _viewModel.Exit();
                    break;
            }
        }

        /// <summary>
        /// Pushes onto this page's navigation stack, so the back action returns here and raises
        /// OnAppearing again.
        /// </summary>
        private async Task GoToPage(Page page)
        {
            await Navigation.PushAsync(page);
        }

        #region fields
        private readonly ToolbarItem _menuMenuItem; 

        private IDeviceLoggerService _logger;

        /// <summary>
        /// Each constant is both the text shown in the action sheet and its switch key, so the
        /// values must stay distinct.
        /// </summary>
        private const string _tripResetMenuItem = "Trip Reset";
        private const string _chronoStartMenuItem = "Chrono Start";
        private const string _chronoStopMenuItem = "Chrono Stop";
        private const string _chronoResetMenuItem = "Chrono Reset";
        private const string _settingsMenuItem = "Settings";
        private const string _helpMenuItem = "Help";
        private const string _exitMenuItem = "Exit";
        #endregion
    }
}
