/*
 * Question states 0 to 2; UnansweredNonMandatory is the default 0.
 */
namespace BrivaVan.Settings
{
    public enum QuestionStatus
    {
        UnansweredNonMandatory = 0,
        UnansweredMandatory = 1,
        Answered = 2
    }
}
