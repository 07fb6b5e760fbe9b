/*
 * Merges newly answered question items into a version 1.0.0 form submission, one field per
 * question, grouped by section id. It walks the items in order, creates any missing section or
 * field and copies each item's answer, photo and not-applicable flag onto its field. It changes
 * both the submission and the question items passed in.
 */
using Caltemex.Obnedor.Business.FormsSchema;
using Caltemex.Obnedor.DomainObject.FormsSchema;
using Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models;
using BrivaVan.Data;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;

namespace BrivaVan.Features.Form
{
    //This version update each property to its own class as-per V1_0_0.FormSubmission Class structure
    public class FormSubmissionSetterV1_0_0 : IVersionedFormSubmission
    {
        private readonly IDataService _dataService;
        private readonly IFormsSchemaService _formsSchemaService;
        private readonly IConfigurationManager _configurationManager;

        /// <summary>
        /// The parameter order must match the Activator.CreateInstance call in
        /// SaveFormSubmissionWorkflow, which passes the schema service and then the configuration
        /// manager. The data service comes from the Xamarin.Forms DependencyService instead.
        /// </summary>
        public FormSubmissionSetterV1_0_0(IFormsSchemaService formsSchemaService, IConfigurationManager configurationManager)
        {
            _dataService = DependencyService.Get<IDataService>();
            _formsSchemaService = formsSchemaService;
            _configurationManager = configurationManager;
        }

        public void UpdateFormSchemaSubmission(IEnumerable<IQuestionItem> newlyAnsweredQuestionItems, IFormSchemaSubmission formSchemaSubmission,
            int? locationType)
        {
            var formSchemaModels = (FormSchemaSubmission)formSchemaSubmission;
            // Works on a list copy of the sections so that new ones can be added; the copy is
            // assigned back to the submission after each item.
            var sections = formSchemaModels?.Sections?.ToList() ?? new List<SectionSchemaSubmission>(2);

            SectionSchemaSubmission lastSection = null;
            foreach (var questionItem in newlyAnsweredQuestionItems)
            {
                // The current section is kept while consecutive items share its id, so a run of
                // answers from one section needs only one search.
                if (lastSection == null || lastSection.SectionId != questionItem.SectionId)
                {
                    lastSection = sections?.FirstOrDefault(s => s.SectionId == questionItem.SectionId);
                }

                if (lastSection == null)
                {
                    lastSection = new SectionSchemaSubmission()
                    {
                        SectionId = questionItem.SectionId,
                        FieldValues = new List<FieldSchemaSubmission>()
                    };
                    sections.Add(lastSection);
                }

                var fieldSchemaSubmissions = lastSection.FieldValues;
                var fieldValue =
                    fieldSchemaSubmissions.FirstOrDefault(f => f.FieldId == questionItem.Id);

                // A pending TempAnswer is moved into SubmissionValue and cleared, so the field
                // written below receives it.
                if (questionItem.TempAnswer != null)
                {
                    questionItem.SubmissionValue = questionItem.TempAnswer;
                    questionItem.TempAnswer = null;
                }

                if (fieldValue == null)
                {
                    fieldValue = new FieldSchemaSubmission()
                    {
                        FieldId = questionItem.Id,
                        Value = questionItem.NotApplicable ? null : questionItem.SubmissionValue,
                        PhotoAnswer = questionItem.PhotoAnswer,
                        notApplicable = questionItem.NotApplicable
                    };
                    // FieldValues is an IEnumerable, so the new field is appended with Concat and
                    // the result assigned back.
                    lastSection.FieldValues = fieldSchemaSubmissions.Concat(new[] { fieldValue });
                }
                else
                {
                    fieldValue.FieldId = questionItem.Id;
                    // A not-applicable question stores a null value but still records its photo
                    // and flag.
                    fieldValue.Value = questionItem.NotApplicable ? null : questionItem.SubmissionValue;
                    fieldValue.PhotoAnswer = questionItem.PhotoAnswer;
                    fieldValue.notApplicable = questionItem.NotApplicable;
                }

                formSchemaModels.Sections = sections;

                if (locationType != null) formSchemaModels.LocationTypeId = locationType;
            }
        }
    }
}
