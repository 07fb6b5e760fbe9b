/*
 * Maps a QuestionStatus to one of the character constants used as its icon.
 */
using System;
using System.Globalization;
using BrivaVan.Settings;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// Icon of a question by its QuestionStatus: answered, mandatory or unanswered.
    /// </summary>
    public class QuestionStatusToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed QuestionStatus; a null fails the cast before any case is
            // tried.
            switch ((QuestionStatus)value)
            {
                case QuestionStatus.Answered:
                    return Constants.AnsweredChar;
                case QuestionStatus.UnansweredMandatory:
                    return Constants.MandatoryChar;
                // Any status other than Answered and UnansweredMandatory, including numbers
                // outside the enum, gets the unanswered character.
                default:
                    return Constants.UnansweredChar;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
