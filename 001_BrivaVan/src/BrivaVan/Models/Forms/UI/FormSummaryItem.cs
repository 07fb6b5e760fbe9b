using Prism.Mvvm;

namespace BrivaVan.Models.Forms.UI
{
    /// <summary>
    /// How many questions of a form are answered, unanswered, and unanswered but mandatory. The
    /// pages recount into the same instance, so the counts notify their views.
    /// </summary>
    public class FormSummaryItem : BindableBase
    {
        private int _answeredCount;
        private int _unansweredCount;
        private int _mandatoryCount;

        public int AnsweredCount
        {
            get { return _answeredCount; }
            set { SetProperty(ref _answeredCount, value); }
        }

        public int UnansweredCount
        {
            get { return _unansweredCount; }
            set { SetProperty(ref _unansweredCount, value); }
        }

        public int MandatoryCount
        {
            get { return _mandatoryCount; }
            set { SetProperty(ref _mandatoryCount, value); }
        }
    }
}
