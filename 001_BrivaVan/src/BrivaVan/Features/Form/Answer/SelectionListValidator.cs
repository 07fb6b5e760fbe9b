using BrivaVan.Interfaces.Forms;
using BrivaVan.Models.Forms.UI;

namespace BrivaVan.Features.Form.Answer
{
    public class SelectionListValidator : IAnswerValidator
    {
        /// <summary>
        /// Every selection is accepted, whatever the configuration.
        /// </summary>
        public bool IsValid(object oldValue, object value, object answerConfig)
        {
            return true;
        }
    }
}
