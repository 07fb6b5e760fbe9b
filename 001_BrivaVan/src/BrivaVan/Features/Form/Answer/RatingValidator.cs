/*
 * Decides whether an integer rating answer changed and whether it falls within the configured
 * range.
 */
using System;
using BrivaVan.Interfaces.Forms;
using BrivaVan.Models.Forms.UI;

namespace BrivaVan.Features.Form.Answer
{
    public class RatingValidator : IAnswerValidator
    {
        public bool IsDirty(object oldValue, object newValue)
        {
            var oldValueToInt = Convert.ToInt32(oldValue);
            // A null new value is never a change, and a null old value converts to 0, so going
            // from null to 0 is not a change.
            var newValueAsInt = (int?)newValue;

            if (newValueAsInt != null && oldValueToInt != newValueAsInt)
            {
                return true;
            }

            return false;
        }

        public bool IsValid(object oldValue, object value, object answerConfig)
        {
            var ratingConfig = (RatingConfig)answerConfig;

            var oldValueToInt = Convert.ToInt32(oldValue);
            var valueAsInteger = (int?)value;

            // A null rating fails because comparisons with null are false. MaxRating 0 means no
            // upper limit.
            if (ratingConfig.MinRating <= valueAsInteger && (ratingConfig.MaxRating == 0 || valueAsInteger <= ratingConfig.MaxRating))
            {
                return true;
            }

            return false;
        }
    }
}
