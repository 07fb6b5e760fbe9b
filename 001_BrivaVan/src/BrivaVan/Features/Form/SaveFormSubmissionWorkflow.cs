/*
 * Stores form progress through the local data service in two ways. Execute records a state change:
 * it writes the submission row for Started, or for Completed when there is no incident or tour id,
 * then inserts a status log, and any exception becomes a TryAgain result. SaveAnswersToCache
 * merges answered questions into the submission model through a setter class chosen by schema
 * version, then stores the submission as JSON in a cached record. UpdateFormItem stamps the item's
 * state, dates, duty and employee and maps it to the submission row that Execute takes.
 */
using Caltemex.Obnedor.Business.FormsSchema;
using Caltemex.Obnedor.DomainObject.FormsSchema;
using Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models;
using System;
using System.Collections.Generic;
using BrivaVan.Data;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.Forms;
using BrivaVan.Models.Forms.UI;
using BrivaVan.Models.NonSync;
using Xamarin.Forms;
using BrivaVan.Settings;
using BrivaVan.Utilities;

namespace BrivaVan.Features.Form
{
    public class SaveFormSubmissionWorkflow : ISaveFormSubmissionWorkflow
    {
        private readonly IApplicationProperties _applicationProperties;

        private readonly IDataService _dataService;
        private readonly ILoggingService _loggingService;
        private readonly IFormRetriever _formSchemaRetriever;
        private readonly IFormsSchemaService _formsSchemaService;
        private readonly IConfigurationManager _configurationManager;
        private readonly IFileUploadDownloadService _fileUploadDownloadService;
        private readonly IXamarinFormsDeviceWrapper _device;
        private readonly ITranslator _translator;
        private readonly IAutoMapper _mapper;

        public SaveFormSubmissionWorkflow(IApplicationProperties applicationProperties, ILoggingService loggingService, IFormRetriever formSchemaRetriever,
            IFormsSchemaService formsSchemaService, IConfigurationManager configurationManager, IFileUploadDownloadService fileUploadDownloadService, IXamarinFormsDeviceWrapper device,
            ITranslator translator, IAutoMapper mapper)
        {
            _applicationProperties = applicationProperties;
            _dataService = DependencyService.Get<IDataService>();
            _loggingService = loggingService;
            _formSchemaRetriever = formSchemaRetriever;
            _formsSchemaService = formsSchemaService;
            _configurationManager = configurationManager;
            _fileUploadDownloadService = fileUploadDownloadService;
            _device = device;
            _translator = translator;
            _mapper = mapper;
        }

        /// <summary>
        /// Started writes with the flag true and Completed with false. Any other state, and a
        /// completed submission tied to an incident or tour, writes nothing here. Exceptions are
        /// logged and rethrown so that Execute can turn them into a result.
        /// </summary>
        private void InsertOrUpdateFormSubmission(ServiceDelivery_FormSubmissions formSubmission, FormState formState)
        {
            try
            {
                if (formState == FormState.Started)
                {
                    _loggingService.Trace("InsertOrReplace form submission record into db");
                    _dataService.InsertOrUpdateVersionedItem(formSubmission, true);
                }

                if (formState == FormState.Completed)
                {
                    if (!formSubmission.IncidentId.HasValue)
                    {
                        if (!formSubmission.TourId.HasValue)
                        {
                            _loggingService.Trace("InsertOrReplace form submission record into db");
                            _dataService.InsertOrUpdateVersionedItem(formSubmission, false);
                        }
                    }
                }
            }
            catch (Exception e)
			{
				_loggingService.Trace("InsertOrUpdateFormSubmission Exception Occured -> " + e.Message);
				_loggingService.Debug("InsertOrUpdateFormSubmission Exception Occured -> " + e.Message);
                throw;
            }
        }

        private object InsertFormSubmissionLog(ServiceDelivery_FormSubmissions formSubmission, FormState formState, double lat, double lng, int employeeId)
        {
            // For Started the log time is the submission's StartDate; otherwise it is the adjusted
            // current time. The numeric FormState value becomes the StatusId.
            var log = CreateNewFormSubmissionLog(formState == FormState.Started, formSubmission.SubmissionId, formSubmission.StartDate,
                (int)formState, lat, lng, employeeId);
            InsertFormSubmissionLog(log);

            if (formState == FormState.Completed)
            {
                // Only Completed triggers the duration update, and only after its log row has been
                // inserted.
                _dataService.UpdateFormDuration(formSubmission.SubmissionId);
            }

            return log;
        }

        private void InsertFormSubmissionLog(ServiceDelivery_FormSubmissionsLog log)
        {
            _loggingService.Trace("InsertFormSubmissionLog - About to insert new Form log into db");
            _dataService.Insert(log, false);
        }

        private ServiceDelivery_FormSubmissionsLog CreateNewFormSubmissionLog(bool isNewFormSubmission, Guid formSubmissionId, DateTime formSubmissionStartDate,
            int stateId, double gpsLat, double gpsLong, int employeeId)
        {
            var log = new ServiceDelivery_FormSubmissionsLog
            {
                SubmissionId = formSubmissionId,
                StatusId = stateId,
                LogDateTime = isNewFormSubmission ? formSubmissionStartDate : DateTime.UtcNow.AddSeconds((double)_applicationProperties.GetValueForKey("DateTimeDiffSecs")),
                GPSLatitude = Convert.ToDecimal(gpsLat),
                GPSLongitude = Convert.ToDecimal(gpsLong),
                EmployeeId = employeeId
            };
            log.Id = log.Id; //Dirty fix for sqlnet -> assigning Id value to force code execution of VERSION_2 in sqlite-net -> https://github.com/praeclarum/sqlite-net/releases/tag/1.1.0
            return log;
        }

        /// <summary>
        /// The order matters: answers are merged into the submission model first, so the JSON
        /// written by the upsert includes them.
        /// </summary>
        public void SaveAnswersToCache(IEnumerable<IQuestionItem> newlyAnsweredQuestionItems, IFormSchemaSubmission formSchemaSubmission,
            int? locationType)
        {
            UpdateFormSchemaSubmission(newlyAnsweredQuestionItems, formSchemaSubmission, locationType);
            UpsertFormSchemaSubmission(formSchemaSubmission);
        }

        private void UpdateFormSchemaSubmission(IEnumerable<IQuestionItem> newlyAnsweredQuestionItems, IFormSchemaSubmission formSchemaSubmission,
            int? locationType)
        {
            // If no setter class exists for the schema version, this yields null and the merge is
            // skipped, but SaveAnswersToCache still caches the unchanged submission.
            var versionedObject = GetVersionedFormSchemaSubmission(formSchemaSubmission.SchemaVersion);

            versionedObject?.UpdateFormSchemaSubmission(newlyAnsweredQuestionItems, formSchemaSubmission, locationType);
        }


        private CachedFormSubmission UpsertFormSchemaSubmission(IFormSchemaSubmission formSchemaSubmission)
        {
            // Each save builds a new record stamped with the current UTC time, Status 0 and
            // CanDelete 0 (Convert.ToInt32(false)), and writes it with InsertOrReplace.
            var newRecord = new CachedFormSubmission()
            {
                CreatedOn = DateTime.UtcNow,
                SubmissionId = formSchemaSubmission.SubmissionId,
                PublishedId = formSchemaSubmission.PublishedId,
                JsonSubmission = _formSchemaRetriever.FormSubmissionToJson(formSchemaSubmission),
                Status = 0,
                CanDelete = Convert.ToInt32(false)
            };


            _dataService.InsertOrReplace(newRecord, true);

            return newRecord;
        }

        private IVersionedFormSubmission GetVersionedFormSchemaSubmission(string schemaVersion)
        {
            var nameSpace = $"BrivaVan.Features.Form";
            // The class is looked up as this namespace plus FormSubmissionSetterV and the
            // converted version. Type.GetType with a name that has no assembly searches only the
            // calling assembly and the core library, so the setter must live in this assembly. The
            // arguments passed to CreateInstance must match the setter's constructor order.
            var className = $"FormSubmissionSetterV" + schemaVersion.VersionToVersionName();

            var classType = Type.GetType(nameSpace + "." + className);
            if (classType != null) return (IVersionedFormSubmission)Activator.CreateInstance(classType, _formsSchemaService, _configurationManager);

            return null;
        }

        public OperationResult Execute(GPSData gpsData, ServiceDelivery_FormSubmissions formSubmission, FormState formState, int employeeId)
        {
            OperationResult result = null;
            try
            {
                InsertOrUpdateFormSubmission(formSubmission, formState);

                // A non-null log gives code 0 with 'Saved'. An exception from either write is
                // caught below and reported with code 997 and 'TryAgain'.
                result = InsertFormSubmissionLog(formSubmission, formState, gpsData.Lat, gpsData.Lng, employeeId) != null
                    ? new OperationResult(new OperationDetail(0, "Saved", ""))
                    : new OperationResult(new OperationDetail(997, "TryAgain", ""));
            }
            catch (Exception e)
            {
                _loggingService.Trace("InsertOrUpdateFormSubmission Exception Occured -> " + e.Message);
                _loggingService.Debug("InsertOrUpdateFormSubmission Exception Occured -> " + e.Message);
                result = new OperationResult(new OperationDetail(997, e, "TryAgain"));
            }

			return result;
		}

		public ServiceDelivery_FormSubmissions UpdateFormItem(FormItem formItem, FormState newFormState, bool saveEndDate = true)
        {
            // Started stamps the start date. Completed stamps the end date only when saveEndDate
            // is true. Both use UTC adjusted by DateTimeDiffSecs, and other states change neither
            // date.
            formItem.Status = newFormState;

            if (formItem.Status == FormState.Started)
            {
                formItem.StartDate = DateTime.UtcNow.AddSeconds((double)_applicationProperties.GetValueForKey("DateTimeDiffSecs"));
            }
            else if (formItem.Status == FormState.Completed && saveEndDate)
            {
                formItem.EndDate = DateTime.UtcNow.AddSeconds((double)_applicationProperties.GetValueForKey("DateTimeDiffSecs"));
            }

            // PunchResponseData must be set before this call, and int.Parse throws if its DutyId
            // is not numeric.
            formItem.DutyId = int.Parse(_configurationManager.PunchResponseData.DutyId);
            formItem.EmployeeId =  _configurationManager.PunchResponseData.EmployeeId;

            return _mapper.Mapper.Map<ServiceDelivery_FormSubmissions>(formItem);
        }
    }
}
