using System;
using System.Globalization;
using BrivaVan.Interfaces;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// Text colour of a checkpoint by its tour's flexibility (a bool, or TourLocation.IsFlexibleTour
    /// 1/0): flexible in BackgroundContrast, otherwise in the HintText colour.
    /// </summary>
    public class FlexibleTourToColorConverter : IValueConverter
    {
        private readonly IConfigurationManager _configurationManager;

        public FlexibleTourToColorConverter(IConfigurationManager configurationManager)
        {
            _configurationManager = configurationManager;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var theme = _configurationManager.Config.ThemeColours;
            return Color.FromHex(System.Convert.ToBoolean(value) ? theme.BackgroundContrast : theme.HintText);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
