using System;
using System.Globalization;
using BrivaVan.Models.SearchForWork;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// Date headers of the search-for-work list are underlined; other items are not.
    /// </summary>
    public class SearchForWorkItemToTextDecorationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as WorkSummary)?.Type == SummaryType.DateHeader ? TextDecorations.Underline : TextDecorations.None;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
