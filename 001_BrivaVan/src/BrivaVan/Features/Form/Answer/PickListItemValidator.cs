/*
 * Treats a pick-list answer as dirty when a non-empty selection replaces an empty one or differs
 * case-sensitively from the previous one. Clearing a selection is not a change, and any value
 * counts as valid.
 */
using BrivaVan.Interfaces.Forms;

namespace BrivaVan.Features.Form.Answer
{
    public class PickListItemValidator : IAnswerValidator
    {
        public bool IsDirty(object oldValue, object newValue)
        {
            var newTextValue = (string)newValue;
            var oldStringValue = (string)oldValue;

            return string.IsNullOrEmpty(oldStringValue)
                && !string.IsNullOrEmpty(newTextValue)
                || ( !string.IsNullOrEmpty(oldStringValue) && !string.IsNullOrEmpty(newTextValue) && !oldStringValue.Equals(newTextValue));
        }

        public bool IsValid(object oldValue, object value, object answerConfig)
        {
            return true;
        }
    }
}
