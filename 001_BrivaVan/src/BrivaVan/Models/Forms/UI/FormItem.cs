using System;
using System.Collections.Generic;
using BrivaVan.Features.Form;
using BrivaVan.Settings;
using Caltemex.Obnedor.DomainObject.FormsSchema;

namespace BrivaVan.Models.Forms.UI
{
    /// <summary>
    /// A form as the app lists and fills it: the assignment (published form, submission, duty,
    /// tour or incident it belongs to), the text and sections of its schema, its questions and
    /// its submission. AutoMapper fills it from the schema and its translation, and maps it to
    /// ServiceDelivery_FormSubmissions.
    /// </summary>
    public class FormItem
    {
        public Guid? PublishedId { get; set; }
        public Guid SubmissionId { get; set; }
        public string Title { get; set; }
        public string SubTitle { get; set; }
        public string HelpText { get; set; }
        public int? Passmark { get; set; }
        /// <summary>
        /// Whether questions of this form may be answered "not applicable"; named as in the schema.
        /// </summary>
        public bool allowNotApplicable { get; set; }
        /// <summary>
        /// The culture whose translations overlay the schema's text; null or empty keeps the schema's text.
        /// </summary>
        public string LanguageCode { get; set; }

        public FormState Status { get; set; }

        /// <summary>
        /// The FormStateUI group the forms list shows this form in.
        /// </summary>
        public int StatusForUI
        {
            get
            {
                switch (Status)
                {
                    case FormState.Started:
                    case FormState.Resumed:
                        return (int)FormStateUI.InProgress;
                    case FormState.Paused:
                        return (int)FormStateUI.Paused;
                    default:
                        return (int)FormStateUI.NotStarted;
                }
            }
        }

        public FormRetriever.FormLoadState LoadState { get; set; }

        public Guid? IncidentId { get; set; }
        public Guid? TourId { get; set; }
        public Guid? TourDefinitionLocationId { get; set; }
        /// <summary>
        /// The location type of the tour location the form is filled at; sections listing other
        /// location types are left out.
        /// </summary>
        public int? LocationType { get; set; }
        /// <summary>
        /// Set when the form's tour location is inactive; its location-type sections are then left out.
        /// </summary>
        public bool Inactive { get; set; }

        public int DutyId { get; set; }
        public int EmployeeId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// The schema's text kept with the submission record (ServiceDelivery_FormSubmissions).
        /// </summary>
        public string FormTitle => Title;
        public string FormSubtitle => SubTitle;
        public int? FormPassMark => Passmark;

        public IEnumerable<FormSectionItem> Sections { get; set; }
        public IEnumerable<QuestionItem> QuestionItems { get; set; }
        public QuestionItem SelectedQuestion { get; set; }
        public FormSummaryItem FormSummary { get; set; }
        public IFormSchemaSubmission FormSubmission { get; set; }
    }
}
