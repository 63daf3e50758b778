using System;
using System.Globalization;
using Xamarin.Forms;

namespace RallyTripmeter.Converters
{
    /// <summary>
    /// Shows the heading in whole degrees, and nothing when the fix has no bearing.
    /// </summary>
    public class BearingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is double bearing ? $"{bearing:0}°" : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
