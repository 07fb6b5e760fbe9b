/*
 * Holds one question's state: id, section, AnswerType, mandatory and not-applicable flags,
 * object-typed answer values, photo bytes, dirty and valid flags, QuestionStatus, a bound
 * VisualElement and the owning view model.
 */
using BrivaVan.Settings;
using BrivaVan.ViewModels;
using Xamarin.Forms;

namespace BrivaVan.Interfaces
{
    public interface IQuestionItem
    {
        int Id { get; set; }
        AnswerType AnswerType { get; set; }
        bool Mandatory { get; set; }
        int SectionId { get; set; }
        string Base64Image { get; set; }
        QuestionStatus QuestionStatus { get; set; }
        object AnswerConfig { get; set; }
        object SubmissionValue { get; set; }
        VisualElement Element { get; set; }
        object TempAnswer { get; set; }
        bool AnswerIsDirty { get; set; }
        bool AnswerIsValid { get; set; }
        byte[] PhotoAnswer { get; set; }
        bool NotApplicable { get; set; }
        QuestionAnswerPageViewModel RootViewModel { get; set; }
    }
}
