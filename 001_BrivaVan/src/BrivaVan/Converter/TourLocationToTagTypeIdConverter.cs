using System;
using System.Globalization;
using BrivaVan.Models.Sync;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// A checkpoint (TourLocation) as its tag type id, null when it has no tag.
    /// </summary>
    public class TourLocationToTagTypeIdConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as TourLocation)?.TagTypeId;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
