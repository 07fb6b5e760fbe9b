/*
 * Takes an array of question items and returns a single IQuestionItem.
 */
namespace BrivaVan.Interfaces
{
    public interface IMandatoryAnswersWorkflow
    {
        IQuestionItem Execute(IQuestionItem[] questionItems);
    }
}
