/*
 * Marks a template answer as changed whenever its text differs from the saved text, unless both
 * are null or empty; every value is valid. Going from "a" to "" counts as a change.
 */
using System;
using BrivaVan.Interfaces.Forms;
using BrivaVan.Models.Forms.UI;

namespace BrivaVan.Features.Form.Answer
{
    public class TemplateValidator : IAnswerValidator
    {
        public bool IsDirty(object oldValue, object newValue)
        {
            var oldText = (string)oldValue;
            var newText = (string)newValue;

            if ((!string.IsNullOrEmpty(oldText) || string.IsNullOrEmpty(newText)) && (string.IsNullOrEmpty(oldText) || oldText.Equals(newText)))
            {
                return false;
            }

            return true;
        }

        public bool IsValid(object oldValue, object value, object answerConfig)
        {
            return true;
        }
    }
}
