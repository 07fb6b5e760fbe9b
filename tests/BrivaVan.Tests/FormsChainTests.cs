/*
 * Runs the forms engine end to end through the app's own container: a cached schema is turned into
 * questions, answered, checked for mandatory answers and saved as a submission. The constructor
 * starts a fresh App on its own temporary folder, records a punch response for duty 77 and
 * employee 1001, and creates the forms tables. Published then caches a schema under a new
 * published id and returns a FormItem that names it. Each test calls PopulateForm on that item
 * before saving any answer, because the questions it fills in are what the save and mandatory
 * workflows then work on.
 */
using System;
using System.IO;
using System.Linq;
using BrivaVan.Data;
using BrivaVan.Features.Form;
using BrivaVan.Host;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.Forms.UI;
using BrivaVan.Models.NonSync;
using BrivaVan.Settings;
using Newtonsoft.Json.Linq;
using Prism.Ioc;
using Xamarin.Forms;
using Xunit;

namespace BrivaVan.Tests
{
    /// <summary>
    /// The forms engine as the app's container joins it, on a started App with a data folder of
    /// its own and Alex (employee 1001) on duty 77.
    /// </summary>
    public class FormsChainTests
    {
        /// <summary>
        /// Fourteen fields, one of each answer type, sit in one section in id order, and only
        /// fields 5 and 10 are mandatory. Published swaps the text PUBLISHED for the id it
        /// generates, and the loading test replaces the schemaversion to make a version the app
        /// refuses.
        /// </summary>
        private const string Schema = @"{ ""schemaversion"": ""1.0.0"", ""publishedid"": ""PUBLISHED"", ""formid"": 7, ""title"": ""Patrol check"",
            ""sections"": [ { ""sectionid"": 1, ""title"": ""Checks"", ""fieldconfig"": [
                { ""fieldid"": 1 }, { ""fieldid"": 2 }, { ""fieldid"": 3 }, { ""fieldid"": 4 }, { ""fieldid"": 5, ""mandatory"": true },
                { ""fieldid"": 6 }, { ""fieldid"": 7 }, { ""fieldid"": 8 }, { ""fieldid"": 9 }, { ""fieldid"": 10, ""mandatory"": true },
                { ""fieldid"": 11 }, { ""fieldid"": 12 }, { ""fieldid"": 13 }, { ""fieldid"": 14 } ] } ],
            ""fields"": [
                { ""fieldtype"": ""bool"", ""fieldid"": 1, ""question"": ""Lights on?"" },
                { ""fieldtype"": ""date"", ""fieldid"": 2, ""question"": ""Last service"", ""max"": ""2026-12-31T00:00:00"" },
                { ""fieldtype"": ""dec2"", ""fieldid"": 3, ""question"": ""Temperature"", ""min"": 1, ""max"": 30 },
                { ""fieldtype"": ""email"", ""fieldid"": 4, ""question"": ""Contact"" },
                { ""fieldtype"": ""int"", ""fieldid"": 5, ""question"": ""People on site"", ""min"": 1, ""max"": 10 },
                { ""fieldtype"": ""pick"", ""fieldid"": 6, ""question"": ""Weather"", ""picklist"": [ ""Dry"", ""Wet"" ] },
                { ""fieldtype"": ""postcode"", ""fieldid"": 7, ""question"": ""Postcode"" },
                { ""fieldtype"": ""rating"", ""fieldid"": 8, ""question"": ""Tidiness"", ""min"": 1, ""max"": 5 },
                { ""fieldtype"": ""selection"", ""fieldid"": 9, ""question"": ""Doors checked"", ""picklist"": [ ""North"", ""South"" ], ""max"": 2 },
                { ""fieldtype"": ""sig"", ""fieldid"": 10, ""question"": ""Sign here"" },
                { ""fieldtype"": ""telephone"", ""fieldid"": 11, ""question"": ""Phone"" },
                { ""fieldtype"": ""template"", ""fieldid"": 12, ""question"": ""Mark the damage"", ""base64image"": ""iVBORw0KGgo="" },
                { ""fieldtype"": ""text"", ""fieldid"": 13, ""question"": ""Notes"", ""max"": 200 },
                { ""fieldtype"": ""photo"", ""fieldid"": 14, ""question"": ""Photo of the gate"" } ] }";

        /// <summary>
        /// The container of the App started by the constructor; each workflow is resolved from it
        /// where it is used.
        /// </summary>
        private readonly IContainerProvider _container;
        /// <summary>
        /// Reached through Xamarin.Forms DependencyService, not the container, yet the tests rely
        /// on it seeing what the workflows wrote.
        /// </summary>
        private readonly IDataService _data;
        private readonly IFormRetriever _retriever;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own App on a folder
        /// named by a fresh Guid and shares no rows with the others.
        /// </summary>
        public FormsChainTests()
        {
            _container = DeviceHost.Start("App", Path.Combine(Path.GetTempPath(), "brivavan-forms-" + Guid.NewGuid().ToString("N"))).App.Container;
            // The saved submission takes its duty and employee from this punch response: the
            // string "77" turns up as DutyId 77 on the row checked below.
            _container.Resolve<IApplicationProperties>().SaveProperty("PunchResponseData", "{ \"DutyId\": \"77\", \"EmployeeId\": 1001 }");
            _data = DependencyService.Get<IDataService>();
            // The forms tables must exist before Published inserts a cached schema.
            _data.CreateFormsTables();
            _retriever = _container.Resolve<IFormRetriever>();
        }

        /// <summary>A published form whose schema was downloaded into the cache, with a new submission.</summary>
        private FormItem Published(string schema, string version = "1.0.0")
        {
            // A new published id on each call lets one schema text be cached as two forms, as the
            // section test does. The version passed in is stored beside the JSON, and the loading
            // test changes both together.
            Guid publishedId = Guid.NewGuid();
            _data.InsertOrReplace(new CachedFormSchema { PublishedId = publishedId, SchemaVersion = version, JsonFormSchema = schema.Replace("PUBLISHED", publishedId.ToString()) }, true);
            // Only the two ids are set; PopulateForm fills in the rest from the cache.
            return new FormItem { PublishedId = publishedId, SubmissionId = Guid.NewGuid() };
        }

        [Fact]
        public void A_schema_becomes_questions_whose_answers_are_saved_as_the_submission()
        {
            var save = _container.Resolve<ISaveFormSubmissionWorkflow>();
            var mandatory = _container.Resolve<IMandatoryAnswersWorkflow>();
            FormItem form = Published(Schema);

            // Questions come out in the section's fieldconfig order, so index i is field i + 1:
            // index 4 is the mandatory int, 9 the signature and 12 the text.
            Assert.Equal(FormRetriever.FormLoadState.LoadOk, _retriever.PopulateForm(form, true));
            QuestionItem[] questions = form.QuestionItems.ToArray();
            Assert.Equal(new[] { AnswerType.Bool, AnswerType.Date, AnswerType.Dec2, AnswerType.Email, AnswerType.Int, AnswerType.Pick, AnswerType.Postcode, AnswerType.Rating,
                AnswerType.Selection, AnswerType.Sig, AnswerType.Telephone, AnswerType.Template, AnswerType.Text, AnswerType.Photo }, questions.Select(q => q.AnswerType));
            Assert.Equal(10, Assert.IsType<IntConfig>(questions[4].AnswerConfig).MaxInteger);
            // A date maximum given at midnight is read as the last second of that day, so the
            // whole day stays allowed.
            Assert.Equal(new DateTime(2026, 12, 31, 23, 59, 59), Assert.IsType<DateConfig>(questions[1].AnswerConfig).MaxDate);
            var answered = new[] { questions[4], questions[12] };
            questions[4].TempAnswer = "5";
            questions[12].TempAnswer = "All clear";
            // Only the questions passed in are saved; the rest of the form stays unanswered in the
            // cache.
            save.SaveAnswersToCache(answered, form.FormSubmission, form.LocationType);

            // With field 5 answered and field 10 not, the workflow returns the signature question.
            // Once that answer is saved it returns null, meaning no mandatory answer is missing.
            Assert.Same(questions[9], mandatory.Execute(questions));
            questions[9].TempAnswer = "iVBORw0KGgo=";
            save.SaveAnswersToCache(new[] { questions[9] }, form.FormSubmission, form.LocationType);
            Assert.Null(mandatory.Execute(questions));

            var gps = new GPSData { Lat = 51.5, Lng = -0.12 };
            // Saving as Started and then as Completed updates one row rather than adding a second,
            // and after the completed save the row has an EndDate. An ErrorCode of 0 means the
            // save succeeded.
            Assert.Equal(0, save.Execute(gps, save.UpdateFormItem(form, FormState.Started), FormState.Started, 1001).OperationDetail.ErrorCode);
            Assert.Equal(0, save.Execute(gps, save.UpdateFormItem(form, FormState.Completed), FormState.Completed, 1001).OperationDetail.ErrorCode);
            var row = Assert.Single(_data.LoadAll<ServiceDelivery_FormSubmissions>());
            Assert.Equal((form.SubmissionId, 77, 1001, "Patrol check"), (row.SubmissionId, row.DutyId, row.EmployeeId, row.FormTitle));
            Assert.NotNull(row.EndDate);

            // Answers are appended in the order they were saved across calls: 5 and 13 from the
            // first call, then 10.
            JObject json = JObject.Parse(_data.GetCachedFormSchemaSubmission(form.SubmissionId, form.PublishedId.Value).JsonSubmission);
            Assert.Equal(form.SubmissionId, (Guid)json["submissionid"]);
            Assert.Equal(new[] { "5:5", "13:All clear", "10:iVBORw0KGgo=" }, json["sections"].Single()["fieldvalues"].Select(v => $"{v["fieldid"]}:{v["value"]}"));
            // A new FormItem with the same ids finds the saved submission, and each question gets
            // its stored answer as SubmissionValue.
            var reopened = new FormItem { PublishedId = form.PublishedId, SubmissionId = form.SubmissionId };
            _retriever.PopulateForm(reopened, true);
            Assert.Equal("All clear", reopened.QuestionItems.Single(q => q.Id == 13).SubmissionValue);
        }

        [Fact]
        public void A_form_loads_only_from_a_cached_schema_of_a_version_the_app_knows()
        {
            // An unknown published id is reported as NotInCache rather than thrown, and a cached
            // schema of version 2.0.0 loads as SchemaNotSupported.
            Assert.Equal(FormRetriever.FormLoadState.NotInCache, _retriever.PopulateForm(new FormItem { PublishedId = Guid.NewGuid() }));
            Assert.Equal(FormRetriever.FormLoadState.SchemaNotSupported, _retriever.PopulateForm(Published(Schema.Replace("1.0.0", "2.0.0"), "2.0.0")));
        }

        [Fact]
        public void Sections_follow_the_forms_location_type_and_texts_its_language()
        {
            // Section 1 has an empty location list and section 2 lists only type 3. Field 1
            // carries a French text and field 2 has none.
            const string schema = @"{ ""schemaversion"": ""1.0.0"", ""publishedid"": ""PUBLISHED"", ""title"": ""Check"", ""languages"": [ { ""culture"": ""fr"", ""title"": ""Contrôle"" } ],
                ""sections"": [ { ""sectionid"": 1, ""title"": ""Everywhere"", ""locationtypeids"": [ ], ""fieldconfig"": [ { ""fieldid"": 1 } ] },
                    { ""sectionid"": 2, ""title"": ""Gates"", ""locationtypeids"": [ 3 ], ""fieldconfig"": [ { ""fieldid"": 2 } ] } ],
                ""fields"": [ { ""fieldtype"": ""bool"", ""fieldid"": 1, ""question"": ""Lights on?"", ""languages"": [ { ""culture"": ""fr"", ""question"": ""Lumières ?"" } ] },
                    { ""fieldtype"": ""bool"", ""fieldid"": 2, ""question"": ""Gate shut?"" } ] }";
            // Two forms from the same schema differ only in location type and language: gate is
            // type 3 in French, office is type 4 with no language set.
            FormItem gate = Published(schema);
            gate.LocationType = 3;
            gate.LanguageCode = "fr";
            FormItem office = Published(schema);
            office.LocationType = 4;

            _retriever.PopulateForm(gate, true);
            _retriever.PopulateForm(office, true);

            Assert.Equal("Contrôle", gate.Title);
            // The gate form shows both sections, with field 1 in French and field 2 in English
            // because it has no French text. The office form drops section 2, so an empty location
            // list admits every location.
            Assert.Equal(new[] { "Lumières ?", "Gate shut?" }, gate.QuestionItems.Select(q => q.QuestionText));
            Assert.Equal(new[] { "Lights on?" }, office.QuestionItems.Select(q => q.QuestionText));
        }

        [Fact]
        public void A_not_applicable_answer_counts_as_given_and_is_saved_without_its_value()
        {
            FormItem form = Published(Schema);
            _retriever.PopulateForm(form, true);
            QuestionItem[] questions = form.QuestionItems.ToArray();
            questions[4].TempAnswer = "5";
            questions[9].TempAnswer = "iVBORw0KGgo=";
            // The question still holds a TempAnswer, so the null value asserted below comes from
            // the flag and not from a missing answer.
            questions[9].NotApplicable = true;

            _container.Resolve<ISaveFormSubmissionWorkflow>().SaveAnswersToCache(new[] { questions[4], questions[9] }, form.FormSubmission, form.LocationType);

            // The mandatory check counts field 10 as given even though it is marked not
            // applicable.
            Assert.Null(_container.Resolve<IMandatoryAnswersWorkflow>().Execute(questions));
            JObject json = JObject.Parse(_data.GetCachedFormSchemaSubmission(form.SubmissionId, form.PublishedId.Value).JsonSubmission);
            JToken notApplicable = json["sections"].Single()["fieldvalues"].Single(v => (int)v["fieldid"] == 10);
            // The entry keeps its field id but has a JSON null value and notApplicable set to
            // true.
            Assert.Equal(JTokenType.Null, notApplicable["value"].Type);
            Assert.True((bool)notApplicable["notApplicable"]);
        }
    }
}
