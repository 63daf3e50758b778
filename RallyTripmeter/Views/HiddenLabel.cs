/*
 * A Label that hides its text by setting Opacity to 0 rather than changing IsVisible, so it keeps
 * its place in the layout. IsShown true or IsHidden false makes it opaque, and the opposite values
 * make it transparent. Both flags write Opacity, so the most recent change decides.
 */
using Xamarin.Forms;

namespace RallyTripmeter.Views
{
    public class HiddenLabel : Label
    {
        public static readonly BindableProperty IsHiddenProperty = BindableProperty.Create(nameof(IsHidden), typeof(bool?), typeof(HiddenLabel), false, BindingMode.TwoWay, null, IsHiddenChanged);
        public static readonly BindableProperty IsShownProperty = BindableProperty.Create(nameof(IsShown), typeof(bool?), typeof(HiddenLabel), default(bool?), BindingMode.OneWay, null, IsShownChanged);

        public bool? IsHidden
        {
            get => (bool?)GetValue(IsHiddenProperty);
            set => SetValue(IsHiddenProperty, value);
        }

        public bool? IsShown
        {
            get => (bool?)GetValue(IsShownProperty);
            set => SetValue(IsShownProperty, value);
        }

        private static void IsShownChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A null value leaves the opacity as it is.
            if (!(newValue is bool isShown)) return;
            ((View) bindable).Opacity = isShown ? 1 : 0;
        }

        private static void IsHiddenChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Inverse of IsShownChanged, and a null value leaves the opacity unchanged.
            if (!(newValue is bool isHidden)) return;
            ((View) bindable).Opacity = isHidden ? 0 : 1;
        }
    }
}
