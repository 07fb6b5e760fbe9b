using System;
using System.Globalization;
using BrivaVan.Models.SearchForWork;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// The details of a search-for-work item show for roster shifts and events, not for date
    /// headers or the end marker.
    /// </summary>
    public class SearchForWorkTypeToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var type = (SummaryType)value;
            return type == SummaryType.RosterShift || type == SummaryType.Event;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
