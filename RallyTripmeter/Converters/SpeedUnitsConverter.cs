/*
 * Gives the speed unit label for a unit setting: "mph" for Imperial and "km/h" for any other
 * value. Converting back is not supported.
 */
using System;
using System.Globalization;
using RallyTripmeter.Models;
using Xamarin.Forms;

namespace RallyTripmeter.Converters
{
    public class SpeedUnitsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value throws here on the unboxing cast.
            return (UnitType) value == UnitType.Imperial ? "mph" : "km/h";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
