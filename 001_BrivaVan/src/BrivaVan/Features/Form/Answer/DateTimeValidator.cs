/*
 * Compares and range-checks date answers given either as DateTime values or as strings. Both
 * methods turn a value into a nullable DateTime the same way, with unparsable text becoming null.
 * Only the calendar date, not the time of day, takes part in the comparisons.
 */
using System;
using BrivaVan.Interfaces.Forms;
using BrivaVan.Models.Forms.UI;

namespace BrivaVan.Features.Form.Answer
{
    public class DateTimeValidator : IAnswerValidator
    {
        public bool IsDirty(object oldValue, object newValue)
        {
            // A non-null value that is neither a DateTime nor a string makes the string cast
            // throw. Times are dropped later by .Date, so 10:00 and 18:30 on the same day are not
            // dirty.
            var olDate = oldValue is null || oldValue is DateTime ? (DateTime?)oldValue : DateTime.TryParse((string)oldValue, out var parsedOld) ? parsedOld : (DateTime?)null;
            var newDate = newValue is null || newValue is DateTime ? (DateTime?)newValue : DateTime.TryParse((string)newValue, out var parsedNew) ? parsedNew : (DateTime?)null;

            if (olDate == null && newDate != null)
            {
                return true;
            }

            if (olDate != null && newDate != null && olDate.Value.Date != newDate.Value.Date)
            {
                return true;
            }

            return false;
        }

        public bool IsValid(object oldValue, object value, object answerConfig)
        {
            var newDate = value is null || value is DateTime ? (DateTime?)value : DateTime.TryParse((string)value, out var parsed) ? parsed : (DateTime?)null;
            var dateValidation = (DateConfig)answerConfig;
            var entered = newDate?.Date;

            if (!entered.HasValue)
            {
                // An empty or unparsable answer is invalid whatever range is configured.
                return false;
            }

            //No maximum date set: only the minimum date applies
            if (dateValidation.MaxDate == DateTime.MinValue && dateValidation.MinDate <= entered.Value)
            {
                return true;
            }

            // Otherwise the entered date must lie between the minimum and maximum date
            return entered.Value <= dateValidation.MaxDate && dateValidation.MinDate <= entered.Value;
        }
    }
}
