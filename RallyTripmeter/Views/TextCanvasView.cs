/*
 * Draws an odometer reading with SkiaSharp, sizing the font so a full template ("888.8" or
 * "888.88", picked by the saved odometer format) fills the view, then right-aligning the bound
 * Text against it. Setting IsResetting starts a timer that zeroes the digits one by one from the
 * left, skipping the decimal point. Each step is repainted on the main thread, with zeroed digits
 * in orange and padding zeros not yet reached hidden in black. Changes to Text or IsResetting
 * trigger a redraw, and TextColor is read at paint time.
 */
using System.Text;
using System.Timers;
using RallyTripmeter.Models;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RallyTripmeter.Views
{
    public class TextCanvasView : SKCanvasView
    {
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
         propertyName: "TextColor",
         returnType: typeof(Color),
         declaringType: typeof(TextCanvasView),
         defaultValue: Color.White);

        public Color TextColor
        {
            get => (Color) GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(
          propertyName: "Text",
          returnType: typeof(string),
          declaringType: typeof(TextCanvasView),
          defaultValue: default(string), propertyChanged: OnTextChanged);

        public string Text
        {
            get => (string) GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public static readonly BindableProperty IsResettingProperty =
            BindableProperty.Create(
                propertyName: "IsResetting",
                returnType: typeof(bool),
                declaringType: typeof(TextCanvasView),
                defaultValue: default(bool), propertyChanged: OnIsResettingChanged);

        public bool IsResetting
        {
            get => (bool) GetValue(IsResettingProperty);
            set => SetValue(IsResettingProperty, value);
        }

        private readonly SKPaint _mTextPaint = new SKPaint
        {
            IsAntialias = true,
            Typeface = SKTypeface.FromFamilyName("Arial", SKFontStyleWeight.Bold, SKFontStyleWidth.Normal, SKFontStyleSlant.Upright)
        };

        private double _mViewHeight;
        private double _mViewWidth;

        private float _xText;
        private float _yText;
        private Timer _timer;
        private string _resettingText;
        private int _resetIndex;
        private int _resetLeadingZeros;

        /// <summary>
        /// Read from preferences on every access, so a format change takes effect on the next paint
        /// or reset.
        /// </summary>
        private OdometerFormat OdometerFormat => (OdometerFormat) Preferences.Get("pref_odometer_format",
                                                                     default (int));

        /// <summary>
        /// Used only for measuring: its width divided by NumberOfCharacters gives the width of one
        /// character cell.
        /// </summary>
        private string DefaultText => OdometerFormat == OdometerFormat.OneDecimal ? "888.8" : "888.88";

        private int NumberOfCharacters => OdometerFormat == OdometerFormat.OneDecimal ? 5 : 6;

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs args)
        {
            var info = args.Info;
            var canvas = args.Surface.Canvas;
            canvas.Clear();

            // While resetting, the string built by the timer is drawn instead of Text; only timer
            // ticks assign it.
            var text = IsResetting ? _resettingText : Text;

            if (string.IsNullOrEmpty(text))
                return;

            _mTextPaint.Color = TextColor.ToSKColor();

            _mViewHeight = info.Height;
            _mViewWidth = info.Width;

            // Size must be set before scale, because AdjustTextScale measures the width at the
            // size already chosen, with TextScaleX reset to 1.
            _mTextPaint.TextSize = AdjustTextSize(DefaultText);

            _mTextPaint.TextScaleX = AdjustTextScale(DefaultText);

            var bounds = new SKRect();
            var dotBounds = new SKRect();

            _mTextPaint.MeasureText(DefaultText, ref bounds);
            _mTextPaint.MeasureText(".", ref dotBounds);

            var characterBounds = bounds.Width / NumberOfCharacters; //Need to know the size of a character
            // Subtracting the template's vertical midpoint centres the glyphs on the view's middle
            // line.
            _yText = (float) _mViewHeight / 2 - bounds.MidY;

            if (!IsResetting)
            {
                // Right-aligns the text: in a 600 px view with 100 px cells, "12.3" starts at 600
                // - 400 = 200 px, less half a dot width.
                _xText = (float) _mViewWidth - characterBounds * text.Length - dotBounds.Width / 2;
                canvas.DrawText(text, _xText, _yText, _mTextPaint);
            }
            else
            {
                var characters = _resettingText.ToCharArray();

                for (var index = 0; index < characters.Length; index++)
                {
                    var reel = characters[index];

                    // Each character goes in the template cell it occupies counted from the right;
                    // positions after index 3 are moved left by one more dot width.
                    if (index <= 3)
                        _xText = (float) _mViewWidth - characterBounds * (NumberOfCharacters - index);
                    else if (index > 3)
                        _xText = (float) _mViewWidth - characterBounds * (NumberOfCharacters - index) - dotBounds.Width;

                    // Cloned so the per-character colour leaves the shared paint unchanged.
                    var textPaint = _mTextPaint.Clone();

                    textPaint.Color = SKColor.Parse("#FFFFFF");

                    // Digits the timer has already zeroed are orange, padding zeros it has not
                    // reached are black, and the rest stay white.
                    if (index <= _resetIndex - 1)
                        textPaint.Color = SKColor.Parse("#FF8C00");

                    if (index > _resetIndex - 1 && index < _resetLeadingZeros)
                        textPaint.Color = SKColor.Parse("#000000");

                    canvas.DrawText(reel.ToString(), _xText, _yText, textPaint);
                }
            }
        }

        /// <summary>
        /// Example: a portrait view 400 px wide wants 360 px; if the template measures 300 px at
        /// the chosen size, the scale is 1.2.
        /// </summary>
        private float AdjustTextScale(string text)
        {
            _mTextPaint.TextScaleX = 1;

            var bounds = new SKRect();

            _mTextPaint.MeasureText(text, ref bounds);

            var measuredTextWidth = bounds.Right - bounds.Left;

            var desiredWidth = (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape)
                                   ? _mViewHeight * 2.5
                                   : _mViewWidth * 0.9f;

            return (float) desiredWidth / measuredTextWidth;
        }

        /// <summary>
        /// Measures at size 100 and scales linearly: a landscape view 200 px high wants 180 px, so
        /// a measured height of 72 px gives size 250.
        /// </summary>
        private float AdjustTextSize(string text)
        {
            _mTextPaint.TextSize = 100;
            _mTextPaint.TextScaleX = 1;

            var bounds = new SKRect();

            _mTextPaint.MeasureText(text, ref bounds);

            var measuredTextHeight = bounds.Bottom - bounds.Top;

            var desiredHeight = (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape)
                                    ? _mViewHeight * 0.9
                                    : _mViewWidth / 2.5;

            return (float) desiredHeight / measuredTextHeight * 100;
        }

        private static void OnTextChanged(BindableObject bindable,
            object oldValue, object newValue)
        {
            ((TextCanvasView) bindable).InvalidateSurface();
        }

        private static void OnIsResettingChanged(BindableObject bindable,
            object oldvalue, object newvalue)
        {
            var odometerView = (TextCanvasView) bindable;
            var resetting = (bool) newvalue;
            odometerView._resetIndex = 0;
            //Pad with zeros
            var text = odometerView.Text;
            // Stores the number of leading zeros, e.g. "12.3" with one decimal gives 1 and "012.3".
            var padding = odometerView._resetLeadingZeros = odometerView.NumberOfCharacters - text.Length;
            var builder = new StringBuilder(text);
            // The prefix decrement runs the insert exactly padding times; a padding of zero or
            // less inserts nothing.
            while (--padding >= 0)
                builder.Insert(0, '0');

            if (resetting)
            {
                // Spreads the ticks over about 3 seconds: 750 ms with one decimal, 600 ms with two.
                odometerView._timer = new Timer(3000d / (odometerView.NumberOfCharacters - 1))
                {
                    AutoReset = true
                };
                // The handler is a local function that captures builder and the view, so each
                // reset animates its own padded copy of the text.
                odometerView._timer.Elapsed += OnResetTimerElapsed;

                odometerView._timer.Start();
            }
            else //Clear
            {
                // Turning resetting off removes the handler, releases the timer and redraws from
                // Text.
                odometerView._timer.Elapsed -= OnResetTimerElapsed;
                odometerView._timer.Stop();
                odometerView._timer.Dispose();
                odometerView._resetIndex = 0;
                odometerView.InvalidateSurface();
            }

            // Runs on a timer thread, so every change to drawing state is posted to the main
            // thread.
            void OnResetTimerElapsed(object sender, ElapsedEventArgs args)
            {
                // Ends once resetting has been turned off or every position has been handled; the
                // handler unsubscribes itself so later ticks leave the text alone.
                if (!odometerView.IsResetting || odometerView._resetIndex >= odometerView.NumberOfCharacters)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                                                       {
                                                           odometerView._resetIndex = 0;
                                                           odometerView.InvalidateSurface();
                                                       });
                    odometerView._timer.Elapsed -= OnResetTimerElapsed;
                    odometerView._timer.Stop();
                    return;
                }

                builder[odometerView._resetIndex] = '0';

                // Index 3 holds the decimal point in both templates, so the index jumps from 2 to
                // 4; with one decimal the ticks zero indices 0, 1, 2 and 4, and the fifth tick
                // ends the run.
                odometerView._resetIndex += odometerView._resetIndex == 2 ? 2 : 1;

                MainThread.BeginInvokeOnMainThread(() =>
                                                   {
                                                       // A fresh string is taken from the builder for each
                                                       // repaint.
                                                       odometerView._resettingText = builder.ToString();
                                                       odometerView.InvalidateSurface();
                                                   });
            }
        }
    }
}
