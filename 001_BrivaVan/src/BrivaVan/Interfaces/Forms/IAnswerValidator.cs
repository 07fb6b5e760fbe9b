/*
 * Contract for judging answers: validity against previous answer and config, and dirtiness between
 * two answers.
 */
namespace BrivaVan.Interfaces.Forms
{
    public interface IAnswerValidator
    {
        bool IsValid(object previousAnswer, object currentAnswer, object answerConfig);
        bool IsDirty(object previousAnswer, object currentAnswer);
    }
}
