/*
 * Binds the About page to a single view model created with the page, initializing it
 * asynchronously whenever the page appears and deinitializing it when the page disappears.
 */
using RallyTripmeter.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RallyTripmeter.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class About
    {
        private readonly AboutViewModel _viewModel = new AboutViewModel();

        public About()
        {
            InitializeComponent();
            // Bindings declared in the XAML resolve against this view model.
            BindingContext = _viewModel;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await _viewModel.InitAsync();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            _viewModel.DeInit();
        }
    }
}
