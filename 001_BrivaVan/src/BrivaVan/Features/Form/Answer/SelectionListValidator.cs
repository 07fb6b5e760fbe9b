using System.Collections.Generic;
using System.Linq;
using BrivaVan.Interfaces.Forms;
using BrivaVan.Models.Forms.UI;

namespace BrivaVan.Features.Form.Answer
{
    public class SelectionListValidator : IAnswerValidator
    {
        /// <summary>
        /// The answer counts as changed when the ticked choices differ from the saved ones, which
        /// are a string array, or a JSON array when read back from the cached submission.
        /// </summary>
        public bool IsDirty(object oldValue, object newValue)
        {
            var oldItems = (oldValue as IEnumerable<object>)?.Select(item => item.ToString()) ?? Enumerable.Empty<string>();
            var newItems = (newValue as IEnumerable<object>)?.Select(item => item.ToString()) ?? Enumerable.Empty<string>();

            return !oldItems.SequenceEqual(newItems);
        }

        /// <summary>
        /// Every selection is accepted, whatever the configuration.
        /// </summary>
        public bool IsValid(object oldValue, object value, object answerConfig)
        {
            return true;
        }
    }
}
