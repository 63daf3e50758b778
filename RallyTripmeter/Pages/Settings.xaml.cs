/*
 * Forwards the page's radio groups, chronometer switch and About button to a SettingsViewModel.
 * Each time the page appears, the view model is initialised first and then each group's buttons
 * are checked to match the loaded value. The view model is released each time the page leaves.
 * Every checked change passes through Choose, which runs the group's command only when the value
 * differs from what the view model holds, so checking buttons in code sends nothing back.
 */
using System.Linq;
using System.Windows.Input;
using RallyTripmeter.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RallyTripmeter.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Settings
    {
        private readonly SettingsViewModel _viewModel = new SettingsViewModel();

        public Settings()
        {
            InitializeComponent();
            BindingContext = _viewModel;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The checks below must wait for this await, because the view model's values are only
            // loaded once InitAsync completes.
            await _viewModel.InitAsync();

            // The saved choices are checked once loaded; the view model already holds them, so
            // checking them runs no command.
            Check(OdometerFormatChoices, _viewModel.OdometerFormat);
            Check(UnitTypeChoices, _viewModel.UnitType);
            Check(OrientationChoices, _viewModel.Orientation);
            Check(ResetModeChoices, _viewModel.OdometerResetMode);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // This also runs when About is pushed over this page. Returning to the page runs
            // OnAppearing and InitAsync again.
            _viewModel.DeInit();
        }

        private void OnOdometerFormatChecked(object sender, CheckedChangedEventArgs e) =>
            Choose(sender, e, _viewModel.OdometerFormat, _viewModel.OnOdometerFormatChanged);

        private void OnUnitTypeChecked(object sender, CheckedChangedEventArgs e) =>
            Choose(sender, e, _viewModel.UnitType, _viewModel.OnUnitTypeChanged);

        private void OnOrientationChecked(object sender, CheckedChangedEventArgs e) =>
            Choose(sender, e, _viewModel.Orientation, _viewModel.OnOrientationChanged);

        private void OnResetModeChecked(object sender, CheckedChangedEventArgs e) =>
            Choose(sender, e, _viewModel.OdometerResetMode, _viewModel.OnResetModeChanged);

        private void OnChronometerToggled(object sender, ToggledEventArgs e) =>
            _viewModel.OnIsChronometerVisibleChanged(e.Value);

        private async void OnAboutClicked(object sender, System.EventArgs e) =>
            await Navigation.PushAsync(new About());

        /// <summary>
        /// A choice checked for a value the view model does not hold yet runs its group's command
        /// with the value's name.
        /// </summary>
        private static void Choose(object sender, CheckedChangedEventArgs e, object current, ICommand command)
        {
            var value = ((RadioButton) sender).Value;
            // e.Value is false for the button losing its check, so only the newly checked one
            // acts. For example, checking Imperial while the view model holds Metrics executes the
            // command with "Imperial".
            if (e.Value && !Equals(value, current))
                command.Execute(value.ToString());
        }

        private static void Check(Layout<View> choices, object value)
        {
            // Only direct RadioButton children are visited; the one whose Value equals the given
            // value ends checked, and with no match every one ends unchecked.
            foreach (var choice in choices.Children.OfType<RadioButton>())
                choice.IsChecked = Equals(choice.Value, value);
        }
    }
}
