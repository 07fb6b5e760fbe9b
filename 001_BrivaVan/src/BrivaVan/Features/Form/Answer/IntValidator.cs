/*
 * Validates whole-number answers held as strings. IsDirty compares the texts. IsValid accepts only
 * an optional minus sign followed by digits that fit in an int, then applies the
 * MinInteger/MaxInteger bounds unless both are zero.
 */
using System;
using System.Text.RegularExpressions;
using BrivaVan.Interfaces.Forms;
using BrivaVan.Models.Forms.UI;

namespace BrivaVan.Features.Form.Answer
{
    public class IntValidator : IAnswerValidator
    {
        public bool IsDirty(object oldValue, object newValue)
        {
            var newInt = (string)newValue;
            var oldInt = (string)oldValue;

            if ((string.IsNullOrEmpty(oldInt) && !string.IsNullOrEmpty(newInt))
                    || (!string.IsNullOrEmpty(oldInt) && !string.IsNullOrEmpty(newInt) && !oldInt.Equals(newInt)))
            {
                return true;
            }

            return false;
        }

        public bool IsValid(object oldValue, object value, object answerConfig)
        {
            var intValidation = (IntConfig)answerConfig;

            // The regex check runs before parsing so text that is not numeric is rejected
            // rather than throwing.
            if (string.IsNullOrEmpty((string)value) || !Regex.IsMatch((string) value, @"^\-?\d+$")) return false;

            // The regex admits digit strings too large for int, such as '99999999999', so TryParse
            // is what rejects them.
            if (!int.TryParse((string)value, out var newIntValue)) return false;
            // A minimum and maximum of zero mean no range is configured, so any int passes.
            if (intValidation.MaxInteger == 0 && intValidation.MinInteger == 0) return true;

            return IsCurrentValueWithinTheRange(intValidation, newIntValue);
        }

        private bool IsCurrentValueSmallerThanMaximumInteger(IntConfig intConfig, int newIntValue) =>
             intConfig.MinInteger <= newIntValue;

        private bool IsCurrentValueBiggerThanMinimumValue(IntConfig intConfig, int newIntValue)
        {
            // A maximum of zero or less that sits below the minimum removes the upper bound. For
            // example, Min 5 and Max 0 accept 1000, since only the at-least-5 check still applies.
            if ((intConfig.MinInteger > intConfig.MaxInteger) && (0 >= intConfig.MaxInteger)) return true;
            return newIntValue <= intConfig.MaxInteger;
        }

        private bool IsCurrentValueWithinTheRange(IntConfig intConfig, int newIntValue)
            => IsCurrentValueSmallerThanMaximumInteger(intConfig, newIntValue)
                   && IsCurrentValueBiggerThanMinimumValue(intConfig, newIntValue);
    }
}
