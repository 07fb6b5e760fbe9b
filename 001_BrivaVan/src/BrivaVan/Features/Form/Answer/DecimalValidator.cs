/*
 * Checks decimal answers held as strings. IsDirty flags a non-empty new text that parses as a
 * double and differs in text from the old one. IsValid requires the text to parse, to fall inside
 * the configured MinDouble/MaxDouble range and to have at most two digits after a '.'. The
 * comparison is on raw text, so '1.0' replacing '1' counts as a change.
 */
using System;
using BrivaVan.Interfaces.Forms;
using BrivaVan.Models.Forms.UI;

namespace BrivaVan.Features.Form.Answer
{
    public class DecimalValidator : IAnswerValidator
    {
        private const int TWO_DECIMAL_PLACES = 2;

        public bool IsDirty(object oldValue, object newValue)
        {
            var newDecimal = (string)newValue;
            var oldDecimal = (string)oldValue;

            if (string.IsNullOrEmpty(newDecimal)) return false;

            if (IsDifferentValue(oldDecimal, newDecimal)) return true;

            return false;
        }

        /// <summary>
        /// Returns true when the text parses and has no '.' or at most TWO_DECIMAL_PLACES digits
        /// after the first '.'. For example, '3.14' passes and '3.141' fails.
        /// </summary>
        private bool IsValueOverMaximumDecimalPlaces(string newTextValue)
        {
            double val = 0;
            if (double.TryParse(newTextValue, out val))
            {
                var splitArray = newTextValue.Split('.');

                if (splitArray.Length <= 1) return true;

                if (splitArray[1].Length <= TWO_DECIMAL_PLACES) return true;
            }

            return false;
        }

        private bool IsDifferentValue(string oldStringValue, string newTextValue)
        {
            double val = 0;
            if ((oldStringValue == null && double.TryParse(newTextValue, out val)) ||
                ( !newTextValue.Equals(oldStringValue) && double.TryParse(newTextValue, out val)))
                return true;
            return false;
        }

        public bool IsValid(object oldValue, object value, object answerConfig)
        {
            double d;
            var newTextValue = (string)value;
            var decimalValidation = (DecimalConfig)answerConfig;

            return double.TryParse(newTextValue, out d) && IsValueWithinRange(decimalValidation, newTextValue) && IsValueOverMaximumDecimalPlaces(newTextValue);
        }

        /// <summary>
        /// When MaxDouble is zero or less and not above MinDouble, no upper bound applies. For
        /// example, Min 0 and Max 0 accept 250. double.Parse here relies on IsValid having already
        /// checked the text with TryParse.
        /// </summary>
        private bool IsValueSmallerThanMaxDouble(DecimalConfig decimalValidation, string newValue) =>
            (decimalValidation.MaxDouble <= 0 && (decimalValidation.MaxDouble <= decimalValidation.MinDouble)) || double.Parse(newValue) <= decimalValidation.MaxDouble;

        private bool IsValueBiggerThanMinDouble(DecimalConfig decimalValidation, string newValue) 
            => decimalValidation.MinDouble <= double.Parse(newValue);

        private bool IsValueWithinRange(DecimalConfig decimalValidation, string newValue)
            => IsValueSmallerThanMaxDouble(decimalValidation, newValue) && IsValueBiggerThanMinDouble(decimalValidation, newValue);
    }
}
