using System;
using System.Globalization;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// Distance of a work item (WorkSummary.Distance, km) as text, e.g. "7.5 km"; an unknown
    /// distance gives an empty string.
    /// </summary>
    public class WorkSummaryDistanceToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is double distance ? distance.ToString("0.#", culture) + " km" : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
