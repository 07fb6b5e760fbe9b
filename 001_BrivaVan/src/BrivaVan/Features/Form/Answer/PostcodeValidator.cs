/*
 * Flags a postcode answer as dirty when non-empty text replaces empty text or differs from the old
 * text. Any non-empty text made only of ASCII letters, digits and spaces is valid.
 */
using System.Text.RegularExpressions;
using BrivaVan.Interfaces.Forms;

namespace BrivaVan.Features.Form.Answer
{
    public class PostcodeValidator : IAnswerValidator
    {
        public bool IsDirty(object oldValue, object newValue)
        {
            var newPostcode = (string) newValue;
            var oldPostcode = (string) oldValue;

            if ((string.IsNullOrEmpty(oldPostcode) && !string.IsNullOrEmpty(newPostcode)) 
                || (!string.IsNullOrEmpty(oldPostcode) && !string.IsNullOrEmpty(newPostcode) && !oldPostcode.Equals(newPostcode)))
            {
                return true;
            }

            return false;
        }

        public bool IsValid(object oldValue, object value, object answerConfig)
        {
            var validValue = (string) value;
            if (string.IsNullOrEmpty(validValue)) return false;
            // The pattern sets no length or layout, so '   ' and 'ABC' both pass.
            var rgxPass = new Regex(@"^[a-zA-Z0-9 ]*$");

            return rgxPass.IsMatch(validValue);
        }
    }
}
