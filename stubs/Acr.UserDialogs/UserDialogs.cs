// Stand-in for Acr.UserDialogs: the confirm dialog, shown by Xamarin.Forms' DisplayAlert of the page
// on the screen.
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null,
            CancellationToken? cancelToken = null);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; }

        public static void Init(Activity activity)
        {
            // The activity is ignored here; Acr.UserDialogs keeps it to show native Android
            // dialogs, while this stub shows a Xamarin.Forms alert.
            Instance = new FormsUserDialogs();
        }

        private class FormsUserDialogs : IUserDialogs
        {
            public Task<bool> ConfirmAsync(string message, string title = null, string okText = null,
                string cancelText = null, CancellationToken? cancelToken = null)
            {
                var mainPage = Application.Current.MainPage;
                var page = mainPage.Navigation.NavigationStack.LastOrDefault() ?? mainPage;
                return Device.InvokeOnMainThreadAsync(() => page.DisplayAlert(title, message, okText ?? "Ok", cancelText ?? "Cancel"));
            }
        }
    }
}
