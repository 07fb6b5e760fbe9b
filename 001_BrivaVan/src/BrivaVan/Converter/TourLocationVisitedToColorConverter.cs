/*
 * Maps the three states of a nullable visited flag to the hex colours held on TourLocation:
 * pending, visited and not visited.
 */
using System;
using System.Globalization;
using BrivaVan.Models.Sync;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// Colour of a checkpoint by TourLocation.Visited: visited, saved as not visited, or pending.
    /// </summary>
    public class TourLocationVisitedToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This test must come before the cast, because unboxing a null to bool throws; a bool?
            // that has a value arrives boxed as a plain bool.
            if (value == null)
            {
                return Color.FromHex(TourLocation.PendingColor);
            }
            return Color.FromHex((bool)value ? TourLocation.VisitedColor : TourLocation.NotVisitedColor);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
