using System;
using System.Globalization;
using BrivaVan.Settings;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// The history of an incident exists once it is saved: visible for an existing incident, hidden
    /// for IncidentCondition.New.
    /// </summary>
    public class HistoryToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (IncidentCondition)value != IncidentCondition.New;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
