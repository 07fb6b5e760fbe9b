using BrivaVan.Interfaces;
using BrivaVan.Settings;
using BrivaVan.ViewModels;
using Prism.Mvvm;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace BrivaVan.Models.Forms.UI
{
    /// <summary>
    /// One question of a form as the question pages show it. AutoMapper fills it from a schema
    /// field (AnswerType from FieldType) and from the field's translation; the answer comes from
    /// the form's submission.
    /// </summary>
    public class QuestionItem : BindableBase, IQuestionItem
    {
        private object _submissionValue;
        private object _tempAnswer;
        private byte[] _photoAnswer;
        private bool _notApplicable;
        private QuestionStatus _questionStatus;

        /// <summary>
        /// The field id of the schema, which the submission's answers refer to.
        /// </summary>
        public int Id { get; set; }
        public AnswerType AnswerType { get; set; }
        public bool Mandatory { get; set; }
        public int SectionId { get; set; }
        public string QuestionText { get; set; }
        public string HelpText { get; set; }
        /// <summary>
        /// The picture of a template question, as base64.
        /// </summary>
        public string Base64Image { get; set; }

        /// <summary>
        /// The type-specific limits of the answer (TextConfig, IntConfig ...), or null for types that have none.
        /// </summary>
        public object AnswerConfig { get; set; }

        public QuestionStatus QuestionStatus
        {
            get { return _questionStatus; }
            set { SetProperty(ref _questionStatus, value); }
        }

        /// <summary>
        /// The saved answer.
        /// </summary>
        public object SubmissionValue
        {
            get { return _submissionValue; }
            set { SetProperty(ref _submissionValue, value); }
        }

        /// <summary>
        /// The answer being edited, not yet saved.
        /// </summary>
        public object TempAnswer
        {
            get { return _tempAnswer; }
            set { SetProperty(ref _tempAnswer, value); }
        }

        public byte[] PhotoAnswer
        {
            get { return _photoAnswer; }
            set { SetProperty(ref _photoAnswer, value); }
        }

        public bool NotApplicable
        {
            get { return _notApplicable; }
            set { SetProperty(ref _notApplicable, value); }
        }

        public bool AnswerIsDirty { get; set; }
        public bool AnswerIsValid { get; set; }

        /// <summary>
        /// The input element of the question's view, which gets the focus.
        /// </summary>
        public VisualElement Element { get; set; }
        public QuestionAnswerPageViewModel RootViewModel { get; set; }

        /// <summary>
        /// The scale from the picture's pixels to the canvas it is drawn on.
        /// </summary>
        public double ScaleFactor { get; set; }
        public SKCanvasView PhotoCanvas { get; set; }
        public SKCanvasView SignatureCanvas { get; set; }
        public SKCanvasView TemplateCanvas { get; set; }
    }
}
