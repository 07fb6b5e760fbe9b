/*
 * Checks free-text answers for changes and for the length limits in TextConfig.
 */
using System;
using System.Text.RegularExpressions;
using BrivaVan.Interfaces.Forms;
using BrivaVan.Models.Forms.UI;

namespace BrivaVan.Features.Form.Answer
{
    public class TextValidator : IAnswerValidator
    {
        public bool IsDirty(object oldValue, object newValue)
        {
            var oldText = (string)oldValue;
            var newText = (string)newValue;

            // A change needs non-empty new text that differs by ordinal comparison; clearing saved
            // text is not a change, but "abc" to "ABC" is.
            if ((string.IsNullOrEmpty(oldText) && !string.IsNullOrEmpty(newText)) || (!string.IsNullOrEmpty(oldText) && !string.IsNullOrEmpty(newText) && !oldText.Equals(newText)))
            {
                return true;
            }

            return false;
        }

        public bool IsValid(object oldValue, object newValue, object answerConfig)
        {
            var textConfig = (TextConfig)answerConfig;
            var currentValue = (string)newValue;

            return IsCurrentValueWithinRange(textConfig, currentValue) && DoesRegexCheckPass(currentValue);
        }

        private bool IsCurrentValueBiggerThanMinimumValue(TextConfig answerConfig, string newValue)
        {
            // The lifted comparison with null is false, so null text is always invalid and never
            // reaches the regex step.
            return (answerConfig.MinLength <= newValue?.Length);
        }

        private bool IsCurrentValueSmallerThanMaximumValue(TextConfig answerConfig, string newValue)
        {
            // MaxLength 0 or below means no upper limit; with MaxLength 5, a six-character value
            // fails.
            if (answerConfig.MaxLength > 0)
            {
                return newValue?.Length <= answerConfig.MaxLength;
            }

            return true;
        }

        private bool IsCurrentValueWithinRange(TextConfig answerConfig, string newValue)
        {
            return IsCurrentValueSmallerThanMaximumValue(answerConfig, newValue) && IsCurrentValueBiggerThanMinimumValue(answerConfig, newValue);
        }

        private bool DoesRegexCheckPass(string newValue)
        {
            // The pattern ".*" matches every string, including an empty one, so the length checks
            // decide the result.
            const string regexValue = ".*";
            return Regex.Match(newValue, regexValue, RegexOptions.IgnoreCase).Success;
        }
    }
}
