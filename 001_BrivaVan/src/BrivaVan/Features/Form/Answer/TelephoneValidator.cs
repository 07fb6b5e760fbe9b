/*
 * Accepts a telephone answer only as a non-empty string of decimal digits, and only such a string
 * can mark the answer as changed.
 */
using System.Text.RegularExpressions;
using BrivaVan.Interfaces.Forms;
using BrivaVan.Models.Forms.UI;

namespace BrivaVan.Features.Form.Answer
{
    public class TelephoneValidator : IAnswerValidator
    {
        public bool IsDirty(object oldValue, object newValue)
        {
            if (newValue == null)
            {
                return false;
            }

            const string inputRegEx = "^\\d+$";

            // A value such as "07-12", or an empty string, is never dirty even though it differs
            // from the old value.
            if (!Regex.IsMatch((string)newValue, inputRegEx))
            {
                return false;
            }

            return (string)oldValue != (string)newValue;
        }

        public bool IsValid(object oldValue, object value, object answerConfig)
        {
            var telephone = (string)value;

            if (value == null)
            {
                return false;
            }

            const string inputRegEx = "^\\d+$";

            return Regex.IsMatch(telephone, inputRegEx);
        }
    }
}
