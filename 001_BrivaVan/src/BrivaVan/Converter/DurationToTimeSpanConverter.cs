using System;
using System.Globalization;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// A duration in whole minutes (e.g. Tour.ExpectedDuration) as a TimeSpan; no duration gives
    /// null.
    /// </summary>
    public class DurationToTimeSpanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? (object)null : TimeSpan.FromMinutes(System.Convert.ToDouble(value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
