using BrivaVan.Settings;
using Xamarin.Forms;

namespace BrivaVan.Utilities.Forms
{
    /// <summary>
    /// Puts the cursor into the entry of a question answered by typing, so the keyboard opens
    /// when the question is shown.
    /// </summary>
    public static class AutoFocusHelper
    {
        /// <summary>
        /// Focuses the question's entry on the main thread, once the page has laid it out. Answer
        /// types that are not typed, and questions whose view has no entry yet, are left alone.
        /// </summary>
        public static void SetFocusElement(AnswerType answerType, VisualElement element)
        {
            switch (answerType)
            {
                case AnswerType.Text:
                case AnswerType.Dec2:
                case AnswerType.Email:
                case AnswerType.Int:
                case AnswerType.Postcode:
                case AnswerType.Telephone:
                    if (element != null)
                    {
                        Device.BeginInvokeOnMainThread(() => element.Focus());
                    }
                    break;
            }
        }
    }
}
