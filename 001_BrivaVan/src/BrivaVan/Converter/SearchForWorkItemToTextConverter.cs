using System;
using System.Globalization;
using BrivaVan.Models.SearchForWork;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// Main text of a search-for-work item: the date of a date header, the description of a
    /// roster shift or event, nothing for the end marker.
    /// </summary>
    public class SearchForWorkItemToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var item = value as WorkSummary;
            switch (item?.Type)
            {
                case SummaryType.DateHeader:
                    return item.StartTime.ToLongDateString();
                case SummaryType.LastItem:
                    return string.Empty;
                default:
                    return item?.Description;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
