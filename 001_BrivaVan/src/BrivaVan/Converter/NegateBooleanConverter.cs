/*
 * Flips a bool in both directions, so a two-way binding writes the negation back to its source;
 * InverseBoolConverter inherits this behaviour unchanged.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// Negates a bool, both ways.
    /// </summary>
    public class NegateBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
