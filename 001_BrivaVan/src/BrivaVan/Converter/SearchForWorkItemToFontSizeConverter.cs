using System;
using System.Globalization;
using BrivaVan.Models.SearchForWork;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// Date headers of the search-for-work list in the larger font (20), work items in 15.
    /// </summary>
    public class SearchForWorkItemToFontSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as WorkSummary)?.Type == SummaryType.DateHeader ? 20d : 15d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
