// Stand-in for the phone: runs MainActivity on this thread as the phone's main thread and turns each
// command line into what a phone would do to the app (a GPS fix, a key, a finger on the screen, ...).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android;
using Android.Content.PM;
using Android.Locations;
using Android.Views;
using RallyTripmeter.Droid;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Switch = Xamarin.Forms.Switch;

namespace Device
{
    public class Handset
    {
        private static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(100);
        private static readonly TimeSpan MostToSettle = TimeSpan.FromSeconds(1);

        private MainActivity _activity;
        private bool _putAway;

        public Handset(TextWriter output)
        {
            Phone.Out = output;
            Phone.TakeMainThread();
            Phone.Turn(ScreenOrientation.Portrait);
            LocationManager.Instance.Reset();
        }

        public bool IsOff => _putAway || _activity.IsFinishing;

        /// <summary>Android creates, starts and resumes the launcher activity.</summary>
        public void Start()
        {
            _activity = new MainActivity();
            _activity.OnCreate(null);
            _activity.OnStart();
            _activity.OnResume();
            Run(TimeSpan.Zero, true);
        }

        /// <summary>Lets the phone run while no command comes.</summary>
        public void Idle() => Run(TimeSpan.FromMilliseconds(20), false);

        public void Do(string line)
        {
            var words = line.Trim().Split((char[]) null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return;

            var rest = string.Join(" ", words.Skip(1));
            try
            {
                Command(words[0], words.Skip(1).ToArray(), rest);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Phone.Say($"? {line.Trim()}: {e.Message}");
            }
            Run(TimeSpan.Zero, true);
        }

        private void Command(string command, string[] args, string rest)
        {
            switch (command)
            {
                case "screen":
                    Screen();
                    break;
                case "fix":
                    LocationManager.Instance.Fix(new Location
                    {
                        Latitude = Number(args[0]),
                        Longitude = Number(args[1]),
                        Speed = (float) Number(args[2]),
                        Bearing = args.Length > 3 ? (float) Number(args[3]) : 0,
                        HasBearing = args.Length > 3
                    });
                    break;
                case "sats":
                    var used = int.Parse(args[0]);
                    LocationManager.Instance.Satellites(new GnssStatus(Enumerable.Range(0, int.Parse(args[1])).Select(i => i < used).ToArray()));
                    break;
                case "gps":
                    LocationManager.Instance.Switch(args[0] == "on");
                    break;
                case "key":
                    KeyDown(Key(args[0]));
                    _activity.OnKeyUp(Key(args[0]), new KeyEvent(KeyEventActions.Up, Key(args[0])));
                    break;
                case "keydown":
                    KeyDown(Key(args[0]));
                    break;
                case "keyup":
                    _activity.OnKeyUp(Key(args[0]), new KeyEvent(KeyEventActions.Up, Key(args[0])));
                    break;
                case "press":
                case "release":
                case "tap":
                    Touch(command, rest);
                    break;
                case "choose":
                    if (!_activity.Choose(rest))
                        Phone.Say($"? no open dialog has {rest}");
                    break;
                case "sleep":
                    // Only pause runs here; Android also stops the activity once it is off the
                    // screen.
                    _activity.OnPause();
                    break;
                case "resume":
                    // Android restarts and starts a stopped activity before resuming it; here only
                    // resume runs.
                    _activity.OnResume();
                    break;
                case "wait":
                    Run(TimeSpan.FromSeconds(Number(args[0])), true);
                    break;
                case "shot":
                    Shot(rest);
                    break;
                case "quit":
                    PutAway();
                    break;
                default:
                    Phone.Say($"? unknown command {command}");
                    break;
            }
        }

        /// <summary>The phone goes into a pocket: the app sleeps and its activity is gone.</summary>
        public void PutAway()
        {
            if (IsOff)
                return;

            _putAway = true;
            // Android stops the activity between pause and destroy; no stop runs here.
            _activity.OnPause();
            _activity.OnDestroy();
        }

        private static double Number(string text) => double.Parse(text, CultureInfo.InvariantCulture);

        private static Keycode Key(string name) => (Keycode) Enum.Parse(typeof(Keycode), name);

        private void KeyDown(Keycode key)
        {
            // An open dialog takes Back before the activity does.
            if (key == Keycode.Back && _activity.Dismiss())
                return;

            _activity.OnKeyDown(key, new KeyEvent(KeyEventActions.Down, key));
        }

        /// <summary>
        /// Runs the main thread for the time given and, when asked to settle, on until the app has
        /// been quiet for a moment: nothing posted to the main thread and no work waiting in the pool.
        /// </summary>
        private void Run(TimeSpan time, bool settle)
        {
            var clock = Stopwatch.StartNew();
            var busy = TimeSpan.Zero;
            var nextFrame = TimeSpan.Zero;
            while (true)
            {
                if (Ticker.Default is PhoneTicker ticker && ticker.Running && clock.Elapsed >= nextFrame)
                {
                    ticker.Frame();
                    nextFrame = clock.Elapsed + TimeSpan.FromMilliseconds(16);
                }

                if (Phone.MainQueue.TryTake(out var action, 5))
                {
                    action();
                    busy = clock.Elapsed;
                    continue;
                }

                if (ThreadPool.PendingWorkItemCount > 0)
                    busy = clock.Elapsed;

                if (clock.Elapsed >= time && (!settle || clock.Elapsed - busy >= Quiet || clock.Elapsed >= time + MostToSettle))
                    return;
            }
        }

        private void Screen()
        {
            var page = _activity.CurrentPage;
            var title = page.Title ?? string.Join(" ", Elements(NavigationPage.GetTitleView(page)).OfType<Label>().Select(l => l.Text));
            Phone.Say($"== {title} ==");
            foreach (var element in Elements(page.Content()).OfType<VisualElement>())
            {
                var shown = Describe(element);
                if (shown != null)
                    Phone.Say("  " + shown + Visibility(element));
            }
            if (page.ToolbarItems.Count > 0)
                Phone.Say("toolbar: " + string.Concat(page.ToolbarItems.Select(t => $"[{t.Text}]")));
            Phone.Say($"screen kept on: {(Phone.KeepScreenOn ? "yes" : "no")}");
        }

        private static string Describe(VisualElement element)
        {
            var name = element.StyleId;
            switch (element)
            {
                case Switch toggle:
                    return $"{name}: {(toggle.IsToggled ? "on" : "off")}";
                case RadioButton radio:
                    return $"({(radio.IsChecked ? "x" : " ")}) {radio.Content}";
                case Button button:
                    return $"[{name ?? button.Text}]";
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    return name == null ? text : $"{name}: {text}";
            }

            var textProperty = element.GetType().GetProperty("Text", typeof(string));
            return textProperty == null ? null : $"{name}: {textProperty.GetValue(element)}";
        }

        /// <summary>What a person sees of the element: not at all, dimmed, or in full.</summary>
        private static string Visibility(VisualElement element)
        {
            var background = Color.Default;
            var opacity = 1.0;
            for (var e = element; e != null; e = e.Parent as VisualElement)
            {
                if (!e.IsVisible)
                    return " (hidden)";
                opacity *= e.Opacity;
                if (background == Color.Default && e != element && e.BackgroundColor.A > 0)
                    background = e.BackgroundColor;
            }

            if (opacity == 0 || element is Label label && label.TextColor == background)
                return " (hidden)";
            return opacity < 1 ? " (dim)" : string.Empty;
        }

        private void Touch(string how, string name)
        {
            var page = _activity.CurrentPage;
            var toolbarItem = page.ToolbarItems.FirstOrDefault(t => t.Text == name);
            if (toolbarItem != null)
            {
                ((IMenuItemController) toolbarItem).Activate();
                return;
            }

            var elements = Elements(page.Content()).ToList();
            var element = elements.FirstOrDefault(e => e.StyleId == name) ??
                          elements.FirstOrDefault(e => (e as Button)?.Text == name || (e as RadioButton)?.Content as string == name);
            switch (element)
            {
                case Button button:
                    var controller = (IButtonController) button;
                    if (how != "release")
                        controller.SendPressed();
                    if (how != "press")
                        controller.SendReleased();
                    if (how == "tap")
                        controller.SendClicked();
                    return;
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    return;
                case RadioButton radio:
                    radio.IsChecked = true;
                    return;
            }

            var span = elements.OfType<Label>().SelectMany(l => (l.FormattedText?.Spans ?? new List<Span>()).Select(s => (l, s)))
                .FirstOrDefault(ls => ls.s.Text == name);
            if (span.s == null)
            {
                Phone.Say($"? nothing on the screen is called {name}");
                return;
            }

            foreach (var tap in span.s.GestureRecognizers.OfType<TapGestureRecognizer>())
                tap.SendTapped(span.l);
        }

        private void Shot(string file)
        {
            var canvas = Elements(_activity.CurrentPage.Content()).OfType<SKCanvasView>().FirstOrDefault();
            if (canvas?.Drawing == null)
            {
                Phone.Say("? no drawing on the screen");
                return;
            }

            using (var data = canvas.Drawing.Encode(SKEncodedImageFormat.Png, 100))
            using (var stream = File.Create(file))
                data.SaveTo(stream);
            Phone.Say($"saved {file} ({canvas.Drawing.Width}x{canvas.Drawing.Height})");
        }

        private static IEnumerable<Element> Elements(Element element)
        {
            if (element == null)
                yield break;

            yield return element;
            if (element is RadioButton)
                yield break;

            foreach (var child in ((IElementController) element).LogicalChildren)
            foreach (var descendant in Elements(child))
                yield return descendant;
        }
    }

    internal static class PageExtensions
    {
        /// <summary>What the page shows below its title bar.</summary>
        public static Element Content(this Page page) => (page as ContentPage)?.Content;
    }
}
