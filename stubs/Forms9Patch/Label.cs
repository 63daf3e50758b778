// Stand-in for Forms9Patch.Label: a Xamarin.Forms Label whose HtmlText is shown with its tags taken out.
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Forms9Patch
{
    public class Label : Xamarin.Forms.Label
    {
        /// <summary>
        /// Tags are stripped and the plain rest goes to Text, unlike Forms9Patch, which renders the
        /// markup as formatting.
        /// </summary>
        public static readonly BindableProperty HtmlTextProperty = BindableProperty.Create(nameof(HtmlText), typeof(string), typeof(Label), null,
            propertyChanged: (bindable, oldValue, newValue) =>
                ((Label) bindable).Text = newValue == null ? null : Regex.Replace((string) newValue, "<[^>]*>", string.Empty));

        public static readonly BindableProperty LinesProperty = BindableProperty.Create(nameof(Lines), typeof(int), typeof(Label), 0);

        public static readonly BindableProperty MinFontSizeProperty = BindableProperty.Create(nameof(MinFontSize), typeof(double), typeof(Label), -1.0);

        public string HtmlText
        {
            get => (string) GetValue(HtmlTextProperty);
            set => SetValue(HtmlTextProperty, value);
        }

        public int Lines
        {
            get => (int) GetValue(LinesProperty);
            set => SetValue(LinesProperty, value);
        }

        public double MinFontSize
        {
            get => (double) GetValue(MinFontSizeProperty);
            set => SetValue(MinFontSizeProperty, value);
        }
    }
}
