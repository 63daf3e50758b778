/*
 * Code-behind of the tutorial page; it only loads its XAML layout.
 */
using Xamarin.Forms.Xaml;

namespace RallyTripmeter.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Tutorial
    {
        public Tutorial()
        {
            InitializeComponent();
        }
    }
}
