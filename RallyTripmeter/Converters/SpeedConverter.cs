using System;
using System.Globalization;
using RallyTripmeter.Utils;
using RallyTripmeter.ViewModels;
using Xamarin.Forms;

namespace RallyTripmeter.Converters
{
    /// <summary>
    /// Shows a speed in km/h as whole numbers in the unit of the view model of the view passed as
    /// the converter parameter.
    /// </summary>
    public class SpeedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var viewModel = (AbstractViewModel) ((BindableObject) parameter).BindingContext;
            return $"{((double) value).ToUnits(viewModel.UnitType):0}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
