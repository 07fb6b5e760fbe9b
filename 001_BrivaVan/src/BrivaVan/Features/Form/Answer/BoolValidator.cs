/*
 * Reports whether a nullable boolean answer has changed, and both IsDirty and IsValid apply the
 * same test: a change counts only when the new value is non-null and differs from the old one.
 */
using BrivaVan.Interfaces.Forms;
using BrivaVan.Models.Forms.UI;

namespace BrivaVan.Features.Form.Answer
{
    public class BoolValidator : IAnswerValidator
    {
        public bool IsDirty(object oldValue, object newValue)
        {
            // Each cast throws unless its argument is null or a boxed bool. A null new value never
            // counts as a change, so clearing an answer returns false.
            var oldBoolean = (bool?)oldValue;
            var newBoolean = (bool?)newValue;

            if (oldBoolean == null && newBoolean != null)
            {
                return true;
            }

            if (oldBoolean != newBoolean && newBoolean != null)
            {
                return true;
            }

            return false;
        }

        public bool IsValid(object oldValue, object newValue, object answerConfig)
        {
            var boolValidation = (BoolConfig)answerConfig;

            var oldBoolean = (bool?)oldValue;
            var newBoolean = (bool?)newValue;

            if (oldBoolean == null && newBoolean != null)
            {
                return true;
            }

            if (oldBoolean != newBoolean && newBoolean != null)
            {
                return true;
            }

            return false;
        }
    }
}
