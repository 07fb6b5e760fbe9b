/*
 * Formats a work item's start and finish times as one 24-hour range.
 */
using System;
using System.Globalization;
using BrivaVan.Models.SearchForWork;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// Times of a work item as "HH:mm - HH:mm", start to finish.
    /// </summary>
    public class SearchForWorkTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is WorkSummary item)) return string.Empty;
            // For example StartTime 08:05 and FinishTime 17:30 give "08:05 - 17:30"; the dates are
            // dropped, so a finish past midnight shows only its time.
            return $"{item.StartTime:HH:mm} - {item.FinishTime:HH:mm}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
