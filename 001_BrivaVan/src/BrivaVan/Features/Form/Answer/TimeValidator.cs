/*
 * Compares time answers by time of day only, but checks them against the configured range as full
 * DateTime values.
 */
using System;
using BrivaVan.Interfaces.Forms;
using BrivaVan.Models.Forms.UI;

namespace BrivaVan.Features.Form.Answer
{
    public class TimeValidator : IAnswerValidator
    {
        public bool IsDirty(object oldValue, object newValue)
        {
            var oldTime = (DateTime?)oldValue;
            var newTime = (DateTime?)newValue;

            // A new value where there was none is a change; clearing a value, or both being null,
            // is not.
            if (oldTime == null && newTime != null)
            {
                return true;
            }

            if (oldTime == null || newTime == null)
            {
                return false;
            }

            // Dates are ignored here, so 09:00 on one day and 09:00 on the next are not a change.
            return oldTime.Value.TimeOfDay != newTime.Value.TimeOfDay;
        }

        public bool IsValid(object oldValue, object value, object answerConfig)
        {
            var newValue = (DateTime?)value;
            var dateConfig = (DateConfig)answerConfig;

            return newValue != null && IsCurrentDateWithinDateConfigRange(dateConfig, newValue.Value);
        }

        private bool IsCurrentDateTimeBiggerThanMinDateTime(DateConfig dateConfig, DateTime newValue)
        {
            // Both bounds are exclusive, so a value equal to MinDate or to MaxDate fails.
            return dateConfig.MinDate < newValue;
        }

        private bool IsCurrentDateTimeLessThanMaxDateTime(DateConfig dateConfig, DateTime newValue)
        {
            // A MaxDate at DateTime.MinValue, the default, means no upper bound.
            return dateConfig.MaxDate <= DateTime.MinValue || newValue < dateConfig.MaxDate;
        }

        private bool IsCurrentDateWithinDateConfigRange(DateConfig dateConfig, DateTime newValue)
        {
            return IsCurrentDateTimeBiggerThanMinDateTime(dateConfig, newValue) && IsCurrentDateTimeLessThanMaxDateTime(dateConfig, newValue);
        }
    }
}
