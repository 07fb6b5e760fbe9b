/*
 * Chooses which view a form question row shows, based on the question's answer type. The
 * constructor builds one DataTemplate per supported answer type, and Xamarin.Forms calls
 * OnSelectTemplate for each bound item. That method casts the item to QuestionItem, switches on
 * its AnswerType and returns the matching template built in the constructor. Answer types with no
 * case get a fresh empty template. A new answer type needs a property, an assignment in the
 * constructor and a case in the switch, kept in step.
 */
using BrivaVan.Models.Forms.UI;
using BrivaVan.Settings;
using BrivaVan.Views;
using Xamarin.Forms;

namespace BrivaVan.Features.Form
{
    public class FormDataTemplateSelectorV1_0_0 : DataTemplateSelector
    {

        public DataTemplate BoolTemplate { get; set; }
        public DataTemplate DateTemplate { get; set; }
        public DataTemplate Dec2Template { get; set; }
        public DataTemplate EmailTemplate { get; set; }
        public DataTemplate IntTemplate { get; set; }
        public DataTemplate PostcodeTemplate { get; set; }
        public DataTemplate PickTemplate { get; set; }
        public DataTemplate RatingTemplate { get; set; }
        public DataTemplate SigTemplate { get; set; }
        public DataTemplate TelephoneTemplate { get; set; }
        public DataTemplate TemplateTemplate { get; set; }
        public DataTemplate TextTemplate { get; set; }
        public DataTemplate SelectionListTemplate { get; set; }
        public DataTemplate PhotoTemplate { get; set; }


        /// <summary>
        /// New form features are to be added in this class
        /// </summary>
        public FormDataTemplateSelectorV1_0_0()
        {
           

            // Each template is created once here and reused by every later selection, so all rows
            // with the same answer type share one DataTemplate instance. The public setters let
            // any of them be replaced after construction.
            BoolTemplate = new DataTemplate(typeof(BoolViewTemplate));
            DateTemplate = new DataTemplate(typeof(DateViewTemplate));
            Dec2Template = new DataTemplate(typeof(Dec2ViewTemplate));
            EmailTemplate = new DataTemplate(typeof(EmailViewTemplate));
            IntTemplate = new DataTemplate(typeof(IntViewTemplate));
            PostcodeTemplate = new DataTemplate(typeof(PostcodeViewTemplate));
            PickTemplate = new DataTemplate(typeof(PickViewTemplate));
            RatingTemplate = new DataTemplate(typeof(RatingViewTemplate));
            SigTemplate = new DataTemplate(typeof(SigViewTemplate));
            TelephoneTemplate = new DataTemplate(typeof(TelephoneViewTemplate));
            TemplateTemplate = new DataTemplate(typeof(TemplateViewTemplate));
            TextTemplate = new DataTemplate(typeof(TextViewTemplate));
            SelectionListTemplate = new DataTemplate(typeof(SelectionListViewTemplate));
            PhotoTemplate = new DataTemplate(typeof(PhotoViewTemplate));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // A null item, or an item that is not a QuestionItem, throws at this cast instead of
            // falling through to the default case.
            switch (((QuestionItem)item).AnswerType)
            {
                case AnswerType.Bool:
                    return BoolTemplate;
                case AnswerType.Date:
                    return DateTemplate;
                case AnswerType.Dec2:
                    return Dec2Template;
                case AnswerType.Email:
                    return EmailTemplate;
                case AnswerType.Int:
                    return IntTemplate;
                case AnswerType.Pick:
                    return PickTemplate;
                case AnswerType.Postcode:
                    return PostcodeTemplate;
                case AnswerType.Rating:
                    return RatingTemplate;
                case AnswerType.Sig:
                    return SigTemplate;
                case AnswerType.Telephone:
                    return TelephoneTemplate;
                case AnswerType.Template:
                    return TemplateTemplate;
                case AnswerType.Text:
                    return TextTemplate;
                case AnswerType.Selection:
                    return SelectionListTemplate;
                case AnswerType.Photo:
                    return PhotoTemplate;
                default:
                    // Unmatched answer types get a new, empty DataTemplate on each call, not one
                    // of the instances built in the constructor.
                    return new DataTemplate();
            }
        }
    }
}
