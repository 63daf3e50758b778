// Stand-in for Xamarin.Forms' Android platform (Forms.Init and FormsAppCompatActivity). It does what
// the renderers would do for the app's own code to run, and nothing more: no drawing.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new PhonePlatformServices();
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, PhoneResources>();
        }
    }

    internal class PhoneDeviceInfo : Internals.DeviceInfo
    {
        public override Size PixelScreenSize => new Size(Phone.Width, Phone.Height);

        public override Size ScaledScreenSize => new Size(Phone.Width / Phone.Density, Phone.Height / Phone.Density);

        public override double ScalingFactor => Phone.Density;
    }

    internal class PhoneResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Animations advance when stubs/Device signals a frame, every 16 ms while one runs.</summary>
    internal class PhoneTicker : Ticker
    {
        internal bool Running { get; private set; }

        internal void Frame() => SendSignals();

        protected override void EnableTimer() => Running = true;

        protected override void DisableTimer() => Running = false;
    }

    internal class PhonePlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !Phone.IsMainThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Dark here, whereas Xamarin.Forms on Android reads the device's night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Dark;

        public void BeginInvokeOnMainThread(Action action) => Phone.Post(action);

        public Ticker CreateTicker() => new PhoneTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Header: return 24;
                case NamedSize.Title: return 20;
                default: return 14;
            }
        }

        /// <summary>
        /// Every name gives Color.Default here, whereas Android looks up the named system color.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// Throws here, whereas Xamarin.Forms fetches the stream over HTTP.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            throw new NotSupportedException("The stand-in phone has no network.");

        /// <summary>
        /// Throws here, whereas Xamarin.Forms on Android returns the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() =>
            throw new NotSupportedException("The stand-in phone has no isolated storage.");

        public void OpenUriAction(Uri uri) => Phone.Say($"opens {uri}");

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Phone.Post(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication() => Phone.Say("app closed");

        /// <summary>Text takes about 0.6 of its font size a character, wrapped to the width given.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text;
            double fontSize;
            switch (view)
            {
                case Label label:
                    text = label.FormattedText?.ToString() ?? label.Text;
                    fontSize = label.FontSize;
                    break;
                case Button button:
                    text = button.Text + "    ";
                    fontSize = button.FontSize;
                    break;
                case Switch _:
                    return new SizeRequest(new Size(50, 30));
                // Any other element measures as 0 by 0 here, whereas a renderer would measure its
                // native view.
                default:
                    return new SizeRequest(new Size(0, 0));
            }

            var width = (text ?? string.Empty).Length * fontSize * 0.6;
            var lines = width > widthConstraint ? Math.Ceiling(width / widthConstraint) : 1;
            return new SizeRequest(new Size(Math.Min(width, widthConstraint), lines * fontSize * 1.2));
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private Application _application;
        private bool _started;
        private bool _paused;
        private string[] _dialogButtons;
        private string _dialogCancel;
        private Action<string> _choose;

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        /// <summary>The page on the screen.</summary>
        internal Page CurrentPage => (_application.MainPage as NavigationPage)?.CurrentPage ?? _application.MainPage;

        protected void LoadApplication(Application application)
        {
            _application = application;
            // Alerts and action sheets are only announced on the phone's output here rather than
            // drawn as Android dialogs. They stay open until Choose or Dismiss picks a button.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (sender, args) =>
                Open($"alert: {args.Title}: {args.Message}", new[] { args.Accept, args.Cancel }, args.Cancel,
                     choice => args.SetResult(choice == args.Accept)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (sender, args) =>
                Open(args.Title == null ? "action sheet:" : $"action sheet: {args.Title}:", new[] { args.Destruction }.Concat(args.Buttons).Concat(new[] { args.Cancel }).ToArray(),
                     args.Cancel, args.SetResult));

            var page = application.MainPage;
            // No renderers are created; each element of the page tree is only marked
            // platform-enabled, which lets Xamarin.Forms measure and lay it out.
            Enable(page);
            // Xamarin.Forms names every element of an added subtree, one by one.
            page.DescendantAdded += (sender, args) =>
            {
                if (args.Element is VisualElement visual)
                    visual.IsPlatformEnabled = true;
            };
            if (page is NavigationPage navigation)
            {
                navigation.Pushed += (sender, args) =>
                    Show(navigation.Navigation.NavigationStack.Reverse().Skip(1).FirstOrDefault(), args.Page);
                navigation.Popped += (sender, args) => Show(args.Page, navigation.CurrentPage);
            }
            Phone.DisplayChanged += OnDisplayChanged;
            LayOut();
            page.SendAppearing();
        }

        protected internal override void OnStart()
        {
            base.OnStart();
            if (_started)
                return;

            _started = true;
            _application.SendStart();
        }

        protected internal override void OnResume()
        {
            base.OnResume();
            if (!_paused)
                return;

            _paused = false;
            _application.SendResume();
        }

        protected internal override void OnPause()
        {
            base.OnPause();
            _paused = true;
            _application.SendSleep();
        }

        protected internal override void OnDestroy()
        {
            base.OnDestroy();
            // The page leaves the screen with the activity.
            CurrentPage.SendDisappearing();
            Phone.DisplayChanged -= OnDisplayChanged;
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
        }

        public override void OnBackPressed()
        {
            if (_application.MainPage.SendBackButtonPressed())
                return;

            base.OnBackPressed();
        }

        /// <summary>Picks a button of the open dialog; false when no open dialog has it.</summary>
        internal bool Choose(string text)
        {
            var choose = _choose;
            if (choose == null || text == null || !_dialogButtons.Contains(text))
                return false;

            _choose = null;
            choose(text);
            return true;
        }

        /// <summary>Back closes the open dialog as its cancel button would; false when none is open.</summary>
        internal bool Dismiss() => Choose(_dialogCancel);

        private void Open(string title, string[] buttons, string cancel, Action<string> choose)
        {
            _dialogButtons = buttons.Where(b => b != null).ToArray();
            _dialogCancel = cancel;
            _choose = choose;
            Phone.Say($"{title} {string.Concat(_dialogButtons.Select(b => $"[{b}]"))}");
        }

        private void Show(Page leaving, Page coming)
        {
            leaving?.SendDisappearing();
            LayOut();
            coming.SendAppearing();
        }

        private void OnDisplayChanged(object sender, EventArgs e) => LayOut();

        private void LayOut()
        {
            var page = _application.MainPage;
            page.Layout(new Rectangle(0, 0, Phone.Width / Phone.Density, Phone.Height / Phone.Density));
            page.ForceLayout();
        }

        private static void Enable(Element element)
        {
            if (element is VisualElement visual)
                visual.IsPlatformEnabled = true;

            foreach (var child in ((IElementController) element).LogicalChildren)
                Enable(child);
        }
    }
}
