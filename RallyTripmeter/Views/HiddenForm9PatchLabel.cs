/*
 * A Forms9Patch label that hides its text by switching TextColor between white and black, leaving
 * the label in place. Two nullable flags drive it: IsShown true or IsHidden false gives white, and
 * the opposite values give black. Both write the same colour, so whichever flag changed last wins.
 */
using Xamarin.Forms;

namespace RallyTripmeter.Views
{
    public class HiddenForm9PatchLabel : Forms9Patch.Label
    {
        /// <summary>
        /// Defaults to false and binds two-way, unlike IsShown, which defaults to null and binds
        /// one-way.
        /// </summary>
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
            // A null value leaves the colour as it is.
            if (!(newValue is bool isShown)) return;
            ((Forms9Patch.Label) bindable).TextColor = isShown ? Color.White : Color.Black;
        }

        private static void IsHiddenChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Mirrors IsShownChanged with the sense inverted, and a null value is ignored here
            // too.
            if (!(newValue is bool isHidden)) return;
            ((Forms9Patch.Label) bindable).TextColor = isHidden ? Color.Black : Color.White;
        }
    }
}
