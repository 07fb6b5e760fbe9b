/*
 * Returns the first mandatory question, in array order, that has no submission value and is not
 * marked not applicable. Returns null when every mandatory question is answered or excused.
 */
using System.Linq;
using BrivaVan.Interfaces;

namespace BrivaVan.Features.Form
{
    public class MandatoryAnswersWorkflow : IMandatoryAnswersWorkflow
    {
        private readonly IFormRetriever _formSchemaRetriever;

        public MandatoryAnswersWorkflow(IFormRetriever formSchemaRetriever)
        {
            _formSchemaRetriever = formSchemaRetriever;
        }

        public IQuestionItem Execute(IQuestionItem[] questionItems)
        {
            // The filter is deferred until FirstOrDefault runs, which stops at the first match.
            var mandatoryUnansweredQuestionItems = questionItems.Where(q => q.Mandatory && q.SubmissionValue == null && !q.NotApplicable);
            if (mandatoryUnansweredQuestionItems == null)
            {
                return null;
            }

            return mandatoryUnansweredQuestionItems.FirstOrDefault();
        }
    }
}
