/*
 * Accepts every photo answer as both changed and valid, whatever old value, new value or
 * configuration is passed in.
 */
using BrivaVan.Interfaces.Forms;

namespace BrivaVan.Features.Form.Answer
{
    public class PhotoValidator : IAnswerValidator
    {
        public bool IsDirty(object oldValue, object newValue)
        {
            return true;
        }

        public bool IsValid(object oldValue, object value, object answerConfig)
        {
            return true;
        }
    }
}
