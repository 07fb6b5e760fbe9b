using System;
using System.Globalization;
using BrivaVan.Settings;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// Colour of a question by its QuestionStatus: answered green, an unanswered mandatory one
    /// red-orange, any other grey (the colours of a visited, failed and pending checkpoint).
    /// </summary>
    public class QuestionStatusToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((QuestionStatus)value)
            {
                case QuestionStatus.Answered:
                    return Color.FromHex("#22B80E");
                case QuestionStatus.UnansweredMandatory:
                    return Color.FromHex("#FF4500");
                default:
                    return Color.FromHex("#C4C0C0");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
