/*
 * Flags an email answer as dirty when a non-empty new string replaces an empty one, or differs
 * case-sensitively from a non-empty old one; clearing the answer never counts as a change.
 * Validity is left to the IsValidEmailAddress string extension.
 */
using BrivaVan.Interfaces.Forms;
using BrivaVan.Utilities;

namespace BrivaVan.Features.Form.Answer
{
    public class EmailAddressValidator : IAnswerValidator
    {
        public bool IsDirty(object oldValue, object newValue)
        {
            var newEmailAddress = (string)newValue;
            var oldEmailAddress = (string)oldValue;

            if ((string.IsNullOrEmpty(oldEmailAddress) && !string.IsNullOrEmpty(newEmailAddress))
                || (!string.IsNullOrEmpty(oldEmailAddress) && !string.IsNullOrEmpty(newEmailAddress) &&
                    !oldEmailAddress.Equals(newEmailAddress)))
            {
                return true;
            }

            return false;
        }

        public bool IsValid(object oldValue, object value, object answerConfig)
        {
            return ((string) value).IsValidEmailAddress();
        }
    }
}
