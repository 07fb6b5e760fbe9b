/*
 * Turns a version 1.0.0 form schema and its submission into the form, section and question
 * view-models the UI shows. FullyPopulateForm first keeps the sections that fit the form item's
 * location type, then builds one question per field config of each kept section. Each question
 * gets type-specific settings through the mapper, then a translation overlay when a language code
 * is set, then its stored answer, and finally a status update. PartiallyPopulateForm maps only
 * form-level data and its translation. Callers must set LanguageCode, LocationType,
 * TourDefinitionLocationId and Inactive on the form item first, because the filters and overlays
 * read them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caltemex.Obnedor.DomainObject.FormsSchema;
using Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models;
using BrivaVan.Interfaces;
using BrivaVan.Models.Forms.UI;
using BrivaVan.Utilities;

namespace BrivaVan.Features.Form
{
    /// <summary>
    /// Handles schema version 1.0.0 behind IVersionedFormRetriever; every public method casts the
    /// incoming interfaces to the v1.0.0 concrete types, so passing another version's objects
    /// throws InvalidCastException.
    /// </summary>
    public class FormRetrieverV1_0_0 : IVersionedFormRetriever
    {
        /// <summary>
        /// The only state the class holds, used for every schema-to-view-model copy, so the mapping
        /// profiles it carries decide which properties are filled.
        /// </summary>
        private readonly IAutoMapper _autoMapper;

        public FormRetrieverV1_0_0(IAutoMapper autoMapper)
        {
            _autoMapper = autoMapper;
        }

        /// <summary>
        /// Update a question view-model with a given field answer from a field schema object
        /// </summary>
        /// <param name="targetQuestionItem">Target question view-model object</param>
        /// <param name="submissionSection">The form schema submission section for the current form</param>
        /// <param name="fieldId">The field's ID to provide the answer for</param>
        private void UpdateWithAnswer(QuestionItem targetQuestionItem, SectionSchemaSubmission submissionSection, int fieldId)
        {
            // A null submission section makes fieldValue null, so the question is left unanswered;
            // with duplicate FieldIds only the first match is used.
            var fieldValue = submissionSection?.FieldValues.FirstOrDefault((fv) => fv.FieldId == fieldId);

            if (fieldValue != null)
            {
                targetQuestionItem.NotApplicable = fieldValue.notApplicable;
                targetQuestionItem.SubmissionValue = fieldValue.Value;
                targetQuestionItem.PhotoAnswer = fieldValue.PhotoAnswer;
            }
        }

        /// <summary>
        /// Copy values from the field schema to the question view-model so that the UI has all required data to both display and constrain responses appropriately
        /// </summary>
        /// <param name="sourceField">The field schema object to copy values from</param>
        /// <param name="questionItem">The question view-model object to copy values to</param>
        private void PopulateQuestionTypeSpecificFields(IFieldSchema sourceField, QuestionItem questionItem)
        {
            // Picks the concrete field type from the FieldType string. An unlisted type string
            // leaves the question with only what the caller set (Mandatory and SectionId) and no
            // AnswerConfig. Each cast throws if the string disagrees with the object's runtime
            // type.
            switch (sourceField.FieldType)
            {
                // Types with constraints map twice: into the question and into a fresh config
                // object that becomes AnswerConfig. Email, postcode, sig, telephone and photo have
                // no config, so AnswerConfig keeps whatever value it already had.
                case "bool":

                    BoolField boolField = (BoolField)sourceField;
                    BoolConfig boolConfig = new BoolConfig();

                    _autoMapper.Mapper.Map(boolField, questionItem);
                    _autoMapper.Mapper.Map(boolField, boolConfig);

                    questionItem.AnswerConfig = boolConfig;
                    break;

                case "date":

                    DateField dateField = (DateField)sourceField;
                    DateConfig dateConfig = new DateConfig();

                    // A MaxDate with no time part is pushed to 23:59:59 of that same day, so
                    // answers given at any time on the last allowed day still fall within range.
                    // The day equal to DateTime.MinValue is skipped.
                    if (dateField.MaxDate.HasValue && dateField.MaxDate.Value.Date != DateTime.MinValue)
                    {
                        DateTime maxDateTo235959 = dateField.MaxDate.Value;
                        // Example: a MaxDate at 00:00:00 becomes 23:59:59 of that day, while one
                        // at 14:30:00 is left as is. Only hours, minutes and seconds are checked,
                        // so milliseconds do not matter here.
                        if (maxDateTo235959.TimeOfDay.Hours == 0 && maxDateTo235959.TimeOfDay.Seconds == 0 && maxDateTo235959.TimeOfDay.Minutes == 0)
                        {
                            maxDateTo235959 = maxDateTo235959.AddHours(23).AddMinutes(59).AddSeconds(59);
                        }
                        // Writes back to the schema's own field object before mapping, so the
                        // adjusted value reaches both the question and the DateConfig. A second
                        // pass leaves the value unchanged because its hour is already 23.
                        dateField.MaxDate = maxDateTo235959;
                    }

                    _autoMapper.Mapper.Map(dateField, questionItem);
                    _autoMapper.Mapper.Map(dateField, dateConfig);

                    questionItem.AnswerConfig = dateConfig;
                    break;

                case "dec2":

                    Dec2Field decimalField = (Dec2Field)sourceField;
                    DecimalConfig decConfig = new DecimalConfig();

                    _autoMapper.Mapper.Map(decimalField, questionItem);
                    _autoMapper.Mapper.Map(decimalField, decConfig);

                    questionItem.AnswerConfig = decConfig;
                    break;

                case "email":

                    EmailField emailField = (EmailField)sourceField;

                    _autoMapper.Mapper.Map(emailField, questionItem);
                    break;

                case "int":

                    IntField intField = (IntField)sourceField;
                    IntConfig intConfig = new IntConfig();

                    _autoMapper.Mapper.Map(intField, questionItem);
                    _autoMapper.Mapper.Map(intField, intConfig);

                    questionItem.AnswerConfig = intConfig;
                    break;

                case "pick":

                    PickField pickField = (PickField)sourceField;
                    PickConfig pickConfig = new PickConfig();

                    _autoMapper.Mapper.Map(pickField, questionItem);
                    _autoMapper.Mapper.Map(pickField, pickConfig);

                    questionItem.AnswerConfig = pickConfig;
                    break;

                case "postcode":

                    PostcodeField postcodeField = (PostcodeField)sourceField;

                    _autoMapper.Mapper.Map(postcodeField, questionItem);
                    break;

                case "rating":

                    RatingField ratingField = (RatingField)sourceField;
                    RatingConfig ratingConfig = new RatingConfig();

                    _autoMapper.Mapper.Map(ratingField, questionItem);
                    _autoMapper.Mapper.Map(ratingField, ratingConfig);

                    questionItem.AnswerConfig = ratingConfig;
                    break;

                case "sig":

                    SignatureField signatureField = (SignatureField)sourceField;

                    _autoMapper.Mapper.Map(signatureField, questionItem);
                    break;
                
                case "telephone":

                    TelephoneField telephoneField = (TelephoneField)sourceField;

                    _autoMapper.Mapper.Map(telephoneField, questionItem);
                    break;

                case "template":

                    TemplateField templateField = (TemplateField)sourceField;
                    TemplateConfig templateConfig = new TemplateConfig();

                    _autoMapper.Mapper.Map(templateField, questionItem);
                    _autoMapper.Mapper.Map(templateField, templateConfig);

                    questionItem.AnswerConfig = templateConfig;
                    break;

                case "text":

                    TextField textField = (TextField)sourceField;
                    TextConfig textConfig = new TextConfig();

                    _autoMapper.Mapper.Map(textField, questionItem);
                    _autoMapper.Mapper.Map(textField, textConfig);

                    questionItem.AnswerConfig = textConfig;
                    break;

                case "selection":

                    SelectionListField selectionListField = (SelectionListField)sourceField;
                    SelectionConfig selectionConfig = new SelectionConfig();

                    _autoMapper.Mapper.Map(selectionListField, questionItem);
                    _autoMapper.Mapper.Map(selectionListField, selectionConfig);

                    questionItem.AnswerConfig = selectionConfig;
                    break;
                case "photo":
                    PhotoField photoField = (PhotoField)sourceField;

                    _autoMapper.Mapper.Map(photoField, questionItem);
                    break;
            }
        }

        /// <summary>
        /// Visibility rules to control form filtering based on Location Type ID and if Inactive
        /// </summary>
        /// <param name="formSchema">The form schema object</param>
        /// <param name="formItem">The form item view-model</param>
        private IEnumerable<FormSectionItem> GetSectionItems(FormSchema formSchema, FormItem formItem)
        {
            // Returns an empty list rather than null, so callers can always select section IDs
            // from the result.
            var formSectionItems = new List<FormSectionItem>();

            if (formSchema.Sections == null)
            {
                return formSectionItems;
            }

            foreach (var section in formSchema.Sections)
            {
                // A section is kept when it lists no location type IDs, or when it lists the form
                // item's location type and the form item is not inactive. Example: location type 3
                // with a section listing {1, 3} is kept if active and dropped if inactive, and a
                // section with an empty list is kept either way.
                if ((formItem.LocationType == null && formItem.TourDefinitionLocationId == null &&
                     !section.LocationTypeIds.IsAny())
                    || (formItem.LocationType != null && section.LocationTypeIds.Contains((int)formItem.LocationType) &&
                        !formItem.Inactive) ||
                    !section.LocationTypeIds.IsAny())
                {
                    var sectionItem = new FormSectionItem();
                    // The base text is mapped first, so a matching translation overwrites it and
                    // any text the translation does not map stays in the default language.
                    _autoMapper.Mapper.Map(section, sectionItem);


                    IEnumerable<SectionTranslation> languages = section?.Languages;
                    bool inDifferentLanguage = !string.IsNullOrEmpty(formItem.LanguageCode);
                    if (inDifferentLanguage && languages != null && languages.Count() > 0)
                    {
                        OverlaySectionTextTranslations(formItem.LanguageCode, languages, sectionItem);
                    }

                    formSectionItems.Add(sectionItem);
                }
            }

            return formSectionItems;
        }

        

        /// <summary>
        /// Fills only form-level data; Sections and QuestionItems are not touched here, which makes
        /// it the lighter call when questions are not needed.
        /// </summary>
        public void PartiallyPopulateForm(IFormSchema formSchema, FormItem formItem)
        {
            FormSchema f = (FormSchema)formSchema;
            _autoMapper.Mapper.Map(f, formItem);

            IEnumerable<FormSchemaTranslation> languages = f?.Languages;
            bool inDifferentLanguage = !string.IsNullOrEmpty(formItem.LanguageCode);
            if (inDifferentLanguage && languages != null && languages.Count() > 0)
            {
                // Runs after the base mapping so translated form text replaces the default text.
                OverlayFormTextTranslations(formItem.LanguageCode, languages, formItem);
            }

        }

        private void OverlayFormTextTranslations(string languageCode, IEnumerable<FormSchemaTranslation> languages, FormItem formItem)
        {
            // Takes the first translation whose Culture equals the language code exactly (ordinal
            // and case-sensitive). With no match the form keeps its default-language text.
            FormSchemaTranslation translatedLanguage = languages.FirstOrDefault(l => l.Culture == languageCode);
            if (translatedLanguage != null)
            {
                _autoMapper.Mapper.Map(translatedLanguage, formItem);
            }
        }

        private void OverlaySectionTextTranslations(string languageCode, IEnumerable<SectionTranslation> languages, FormSectionItem sectionItem)
        {
            // Same lookup rule as the form overlay, applied to a single section.
            SectionTranslation translatedLanguage = languages.FirstOrDefault(l => l.Culture == languageCode);
            if (translatedLanguage != null)
            {
                _autoMapper.Mapper.Map(translatedLanguage, sectionItem);
            }
        }

        private void OverlayQuestionTextTranslations(string languageCode, IEnumerable<FieldTranslation> languages, QuestionItem questionItem)
        {
            // Same lookup rule, applied to a single question; it runs before the answer is copied
            // onto the question.
            FieldTranslation translatedLanguage = languages.FirstOrDefault(l => l.Culture == languageCode);
            if (translatedLanguage != null)
            {
                _autoMapper.Mapper.Map(translatedLanguage, questionItem);
            }
        }



        /// <summary>
        /// Performs mapping of payload schema objects (JSON objects) to view-model objects for form population
        /// </summary>
        /// <param name="formSchema">The form schema object</param>
        /// <param name="formSubmission">The form schema submission object</param>
        /// <param name="formItem">The form view-model object</param>
        public void FullyPopulateForm(IFormSchema formSchema, IFormSchemaSubmission formSubmission, FormItem formItem)
        {
            FormSchema formSchemaV1 = (FormSchema)formSchema;
            
            // Sections must be filtered before questions are built, because only the IDs of the
            // kept sections are passed on, so questions from hidden sections never appear.
            formItem.Sections = GetSectionItems(formSchemaV1, formItem);

            List<int> filteredSectionsId = formItem.Sections.Select(section => section.SectionId).ToList();

            // Questions come out in schema section order, then in field config order within each
            // section.
            formItem.QuestionItems = GetQuestionItems(formSchema, formSubmission, filteredSectionsId, formItem.LanguageCode);
            formItem.FormSubmission = formSubmission;
        }

        public string GetVersionedTemplateImage(IFormSchema formSchema, int fieldId)
        {
            var fieldSchemas = new List<IFieldSchema>(formSchema.Fields);
            // The field is chosen by its Id. Returns null when no template field has this ID.
            return (fieldSchemas.FirstOrDefault(f => f.Id == fieldId) as TemplateField)?.Base64Image;
        }

        public string GetVersionFormQuestionHelpText(IFormSchema formSchema, int questionId)
        {
            FormSchema formSchemaV1 = (FormSchema)formSchema;
            // Returns null when no field has that ID; otherwise the match is cast to FieldBase to
            // read its HelpText, which throws if the field does not derive from FieldBase.
            if (formSchemaV1.Fields.FirstOrDefault(f => f.Id == questionId) == null)
            {
                return null;
            }
            return ((FieldBase)formSchemaV1.Fields.FirstOrDefault(f => f.Id == questionId))?.HelpText;
        }

        /// <summary>
        /// Builds the question view-models for the filtered sections of the form
        /// </summary>
        /// <param name="formSchema">The form schema object</param>
        /// <param name="formSubmission">The form schema submission object</param>
        /// <param name="filteredSectionsId">A list of filtered section IDs</param>
        public IEnumerable<QuestionItem> GetQuestionItems(IFormSchema formSchema, IFormSchemaSubmission formSubmission, List<int> filteredSectionsId, string languageCode = null)
        {
            FormSchema formSchemaV1 = (FormSchema)formSchema;

            // A null Sections list becomes an empty array, which yields an empty question list.
            Section[] sections = formSchemaV1.Sections?.Where(section => filteredSectionsId.Contains(section.SectionId)).ToArray() ?? new Section[0];
            // Fields must not be null, since ToArray on null would throw.
            IFieldSchema[] fields = formSchemaV1.Fields.ToArray();
            // formSubmission must not be null, because reading Sections through the cast would
            // throw; a null Sections value only means no answers are applied.
            IEnumerable<SectionSchemaSubmission> submissionSections = ((FormSchemaSubmission)formSubmission).Sections;

            // Sized to the total field count, which is only a capacity hint; a field used in
            // several sections produces several questions.
            var questionItems = new List<QuestionItem>(formSchemaV1.Fields.Count());

            for (int i = 0; i < sections.Count(); i++)
            {
                Section section = sections[i];
                FieldConfig[] fieldConfigs = section.FieldConfig.ToArray();
                // Answers are looked up per section, so the same field can carry a different
                // answer in each section that uses it.
                SectionSchemaSubmission sectionSubmission = submissionSections?.FirstOrDefault(s => s.SectionId == section.SectionId);

                for (int j = 0; j < fieldConfigs.Count(); j++)
                {
                    FieldConfig fieldConfig = fieldConfigs[j];
                    // Mandatory comes from the section's field config rather than the field
                    // itself, so one field can be mandatory in one section and optional in
                    // another.
                    var questionItem = new QuestionItem() { Mandatory = fieldConfig != null && fieldConfig.Mandatory, SectionId = section.SectionId };

                    // A config pointing at a field that is not in the schema still produces a
                    // question, holding only Mandatory and SectionId plus any stored answer.
                    IFieldSchema sourceField = fields.FirstOrDefault((f) => f.Id == fieldConfig.FieldId);
                    if (sourceField != null)
                    {
                        PopulateQuestionTypeSpecificFields(sourceField, questionItem);
                    }

                    // A missing source field gives null languages, which skips the translation
                    // overlay.
                    IEnumerable<FieldTranslation> languages = ((FieldBase) sourceField)?.Languages;
                    bool inDifferentLanguage = !string.IsNullOrEmpty(languageCode);
                    if (inDifferentLanguage && languages != null && languages.Count() > 0)
                    {
                        OverlayQuestionTextTranslations(languageCode, languages, questionItem);
                    }

                    // The answer is applied after mapping and translation, and the status update
                    // follows it, so the status is computed from the question's final values.
                    UpdateWithAnswer(questionItem, sectionSubmission, fieldConfig.FieldId);

                    Extensions.UpdateQuestionStatus(questionItem);
                    questionItems.Add(questionItem);
                }
            }
            return questionItems;
        }

        /// <summary>
        /// Create a form schema submission object.
        /// </summary>
        /// <returns>The form schema submission object</returns>
        public IFormSchemaSubmission GetVersionedFormSchemaSubmission(Guid submissionId, Guid publishedId)
        {
            // Returns a new submission that sets only the two IDs; every other property keeps its
            // default.
            return new FormSchemaSubmission()
            {
                SubmissionId = submissionId,
                PublishedId = publishedId
            };
        }
    }
}
