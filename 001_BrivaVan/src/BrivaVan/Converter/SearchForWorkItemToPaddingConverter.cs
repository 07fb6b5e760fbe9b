using System;
using System.Globalization;
using BrivaVan.Models.SearchForWork;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// Date headers of the search-for-work list sit apart from the items above them; work items
    /// are indented under their header.
    /// </summary>
    public class SearchForWorkItemToPaddingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as WorkSummary)?.Type == SummaryType.DateHeader ? new Thickness(5, 15, 5, 5) : new Thickness(20, 5, 5, 5);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
