/*
 * Loads form definitions and fills form items from them. It builds a list of form items, downloads
 * any form schemas missing from the local cache, and fills form items from the cached schemas.
 * RetrieveFormItemsForUserContext drives the download path: it collects uncached published ids,
 * asks the file service for blob paths and a token, then downloads each JSON schema and parses it
 * before storing it through the data service. PopulateForm works only from that cache, so schemas
 * should be retrieved first. It then hands the parsed schema to a retriever class chosen by
 * reflection from the schema version. Failures travel back as OperationDetail codes and
 * FormLoadState values, except cancellation, which is logged and rethrown.
 */
#region References
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Caltemex.Obnedor.Business.FormsSchema;
using Caltemex.Obnedor.DomainObject.FormsSchema;
using BrivaVan.Data;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.Forms.UI;
using BrivaVan.Models.NonSync;
using BrivaVan.Models.WebService;
using BrivaVan.Utilities;
using Unity;
using Unity.Exceptions;
using static BrivaVan.Data.DataService;
#endregion

namespace BrivaVan.Features.Form
{
    public class FormRetriever : IFormRetriever
    {
        #region Private Fields

        /// <summary>
        /// Which constructor runs decides whether this comes from Xamarin.Forms DependencyService
        /// or from the caller. It serves both the form list queries and the schema and submission
        /// cache.
        /// </summary>
        private readonly IDataService _dataService;
        private readonly IFormsSchemaService _formsSchemaService;
        private readonly IConfigurationManager _configurationManager;
        private readonly IFileUploadDownloadService _fileUploadDownloadService;
        private readonly ILoggingService _loggingService;
        /// <summary>
        /// Not used directly here; it is handed to each versioned retriever created in
        /// GetVersionedFormRetriever.
        /// </summary>
        private readonly IAutoMapper _autoMapper;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Unity builds the object through this constructor, so container resolution takes the data
        /// service from Xamarin.Forms DependencyService instead of from the container.
        /// </summary>
        [InjectionConstructor]
        public FormRetriever(IFormsSchemaService formsSchemaService, IConfigurationManager configurationManager, IFileUploadDownloadService fileUploadDownloadService, ILoggingService loggingService, IAutoMapper autoMapper)
        {
            _dataService = Xamarin.Forms.DependencyService.Get<IDataService>();
            _formsSchemaService = formsSchemaService;
            _configurationManager = configurationManager;
            _fileUploadDownloadService = fileUploadDownloadService;
            _loggingService = loggingService;
            _autoMapper = autoMapper;
        }

        /// <summary>
        /// Takes the data service as an argument, so a caller can supply its own implementation
        /// without DependencyService.
        /// </summary>
        public FormRetriever(IFormsSchemaService formsSchemaService, IConfigurationManager configurationManager, IFileUploadDownloadService fileUploadDownloadService, ILoggingService loggingService, IDataService dataService, IAutoMapper autoMapper)
        {
            _dataService = dataService;
            _formsSchemaService = formsSchemaService;
            _configurationManager = configurationManager;
            _fileUploadDownloadService = fileUploadDownloadService;
            _loggingService = loggingService;
            _dataService = dataService;
            _autoMapper = autoMapper;
        }

        #endregion Public Constructors

        #region Private Methods

        /// <summary>
        /// A missing cache row gives NotInCache with no schema. A ResolutionFailedException from
        /// parsing gives SchemaNotSupported, any other exception gives UnexpectedError, and only a
        /// successful parse gives LoadOk.
        /// </summary>
        private (IFormSchema, FormLoadState) GetFormSchemaFromCache(Guid publishedId)
        {
            IFormSchema formSchema = null;
            FormLoadState loadState = FormLoadState.Default;
            try
            {
                CachedFormSchema cachedFormSchema = _dataService.GetCachedFormSchema(publishedId);
                if (cachedFormSchema == null)
                    return (null, FormLoadState.NotInCache);

                formSchema = _formsSchemaService.JsonToFormSchema(cachedFormSchema?.JsonFormSchema);
                loadState = FormLoadState.LoadOk;
            }
            catch (ResolutionFailedException ex)
            {
                loadState = FormLoadState.SchemaNotSupported;
                _loggingService.Debug("SaveJsonFormSchemaToCache=>: " + ex.StackTrace);
            }
            catch (Exception ex)
            {
                loadState = FormLoadState.UnexpectedError;
                _loggingService.Debug("SaveJsonFormSchemaToCache=>: " + ex.StackTrace);
            }
            return (formSchema, loadState);
        }

        /// <summary>
        /// Prefers a submission cached under both ids. When none is cached it asks the versioned
        /// retriever for that schema version, and it returns null when no such retriever class
        /// exists.
        /// </summary>
        private IFormSchemaSubmission GetFormSchemaSubmissionFromCache(Guid submissionId, Guid publishedId, string schemaVersion)
        {
            CachedFormSubmission cachedFormSubmission = _dataService.GetCachedFormSchemaSubmission(submissionId, publishedId);
            if (cachedFormSubmission == null)
            {
                IVersionedFormRetriever formRetriever = GetVersionedFormRetriever(schemaVersion);
                return formRetriever?.GetVersionedFormSchemaSubmission(submissionId, publishedId);
            }
            return _formsSchemaService.JsonToFormSubmission(cachedFormSubmission.JsonSubmission);
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// With formItems null, the list comes from the data service for the current punch; a
        /// non-null list is used as given. Schemas are downloaded only for items whose published id
        /// has no cached schema.
        /// </summary>
        public async Task<(IList<FormItem> formItems, OperationDetail retrievalOpDtl, FormLoadState loadState)> RetrieveFormItemsForUserContext(string languageCode = null, IList<FormItem> formItems = null)
        {
            OperationDetail retrievalOpDtl = null;
            IList<FormItem> formItemsOut = new List<FormItem>(10);

            FormLoadState loadState = FormLoadState.LoadOk;

            try
            {
                formItemsOut = GenerateFormItemsList(languageCode, formItems);
                IList<Guid> publishIdsOfFormsNotInCache = PublishIdsOfFormsNotInCache(formItemsOut);

                // An empty list or a fully cached list returns at once with an empty
                // OperationDetail and LoadOk. Otherwise the download result supplies both values,
                // the list of ids that failed is discarded, and the returned items are not
                // populated here.
                if (formItemsOut.Count == 0 || publishIdsOfFormsNotInCache.Count == 0)
                    return (formItemsOut, new OperationDetail(), loadState);

                (retrievalOpDtl, _, loadState) = await GetFormSchemasFromRemoteService(publishIdsOfFormsNotInCache).ConfigureAwait(false);
            }
            catch (OperationCanceledException ex)
            {
                // Only cancellation is caught here; it is logged and rethrown, while other
                // exceptions pass straight through.
                _loggingService.Warn("RetrieveFormItemsForUserContext=>: " + ex.Message);
                _loggingService.Debug("RetrieveFormItemsForUserContext=>: " + ex.StackTrace);
                throw ex;
            }

            return (formItemsOut, retrievalOpDtl, loadState);
        }

        /// <summary>
        /// There are three cases. A non-empty list is copied into a new list, a null list is
        /// replaced by GetAvailableForms, and an empty list yields an empty result with no database
        /// query.
        /// </summary>
        private IList<FormItem> GenerateFormItemsList(string languageCode, IList<FormItem> formItems)
        {
            IList<FormItem> formItemsOut = new List<FormItem>();

            if (formItems != null && formItems.Count > 0)
                formItems.ToList().ForEach(form =>
                {
                    formItemsOut.Add(form);
                });
            else if (formItems == null)
                formItemsOut = GetAvailableForms();

            // The copy holds the same FormItem objects, so setting the language code here also
            // changes the items the caller passed in.
            if (!string.IsNullOrEmpty(languageCode) && formItemsOut != null)
                for (int i = 0; i < formItemsOut.Count; i++)
                    formItemsOut[i].LanguageCode = languageCode;
            _loggingService.Debug("There is total " + formItemsOut.Count.ToString() + " form items");
            return formItemsOut;
        }

        /// <summary>
        /// Collects each published id that has no cached schema, once each. For items with ids A, A
        /// and B where only B is cached, the result is [A]. An item without a published id makes
        /// .Value throw InvalidOperationException.
        /// </summary>
        private IList<Guid> PublishIdsOfFormsNotInCache(IList<FormItem> formItems)
        {
            IList<Guid> publishedIds = new List<Guid>(10);
            foreach (FormItem formItem in formItems)
            {
                Guid publishedId = formItem.PublishedId.Value;
                if (_dataService.GetCachedFormSchema(publishedId) == null && !publishedIds.Contains(publishedId))
                    publishedIds.Add(publishedId);
            }
            return publishedIds;
        }

        /// <summary>
        /// Asks the file service for one blob path per id plus a shared token, then downloads and
        /// caches each schema in turn. An error from the path request returns that detail
        /// immediately with an empty failure list.
        /// </summary>
        private async Task<(OperationDetail opDtl, IList<Guid> publishIdsOfFailedFormRetrieval, FormLoadState loadState)> GetFormSchemasFromRemoteService(IList<Guid> publishedIds)
        {
            OperationDetail failedOperationDetail = null;
            IList<Guid> publishIdsOfFailedFormRetrieval = new List<Guid>();
            FormLoadState loadState = FormLoadState.LoadOk;

            try
            {
                OperationResult fileLocationPathsResponse = await _fileUploadDownloadService.GetFormLocationPathsFromServerForRead(publishedIds).ConfigureAwait(false);
                if (fileLocationPathsResponse.OperationDetail.IsError)
                    return (fileLocationPathsResponse.OperationDetail, publishIdsOfFailedFormRetrieval, loadState);

                FormsResponseData formsResponseData = (FormsResponseData)fileLocationPathsResponse.ResponseObject;
                List<KeyValuePair<Guid, string>> locationPaths = formsResponseData.FileLocations;
                string formToken = formsResponseData.FormToken;

                for (int i = 0; i < locationPaths.Count; i++)
                {
                    KeyValuePair<Guid, string> pathInfo = locationPaths[i];

                    (OperationDetail opDtl, string jsonFileContent) = await _fileUploadDownloadService.DownloadFileFromAzureBlobStorageAsync(formToken, pathInfo.Value).ConfigureAwait(false);
                    // A failed download records its id and keeps its OperationDetail; if several
                    // fail, the last one is returned. A failed save records the id and sets the
                    // load state but does not set the returned OperationDetail.
                    if (opDtl.ErrorCode == 0)
                    {
                        OperationDetail saveFormSchemaOpDtl = SaveJsonFormSchemaToCache(jsonFileContent);
                        if (saveFormSchemaOpDtl.ErrorCode != 0)
                        {
                            // SaveJsonFormSchemaToCache returns 725 for any parse failure and 999
                            // when storing fails, so a storage failure shows up as NotInCache.
                            // loadState keeps the value from the last failed save. For example,
                            // with three paths where the second download fails and the third
                            // schema fails to parse, the result is the second download's detail,
                            // the second and third ids, and SchemaNotSupported.
                            if (saveFormSchemaOpDtl.ErrorCode == 725) //This is a schema we can't support
                                loadState = FormLoadState.SchemaNotSupported;
                            else
                                loadState = FormLoadState.NotInCache;

                            publishIdsOfFailedFormRetrieval.Add(pathInfo.Key);
                            continue;
                        }
                    }
                    else
                    {
                        publishIdsOfFailedFormRetrieval.Add(pathInfo.Key);
                        failedOperationDetail = opDtl;
                    }
                }
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Warn("GetFormSchemasFromRemoteService=>: " + ex.Message);
                _loggingService.Debug("GetFormSchemasFromRemoteService=>: " + ex.StackTrace);
                throw ex;
            }

            if (failedOperationDetail != null)
                return (failedOperationDetail, publishIdsOfFailedFormRetrieval, loadState);

            return (new OperationDetail(), publishIdsOfFailedFormRetrieval, loadState);
        }

        private IList<FormItem> GetAvailableForms()
        {
            // Uses the employee and duty from the current punch data. int.Parse throws
            // FormatException if the duty id is not numeric.
            return _dataService.GetForms(_configurationManager.PunchResponseData.EmployeeId, int.Parse(_configurationManager.PunchResponseData.DutyId), FormTypeQuery.AdhocFormQuery);
        }

        /// <summary>
        /// Parses the JSON first, so that only schemas that parse are stored. They are keyed by the
        /// published id and version read from the parsed schema, not from the download path. Both
        /// exception branches leave isFormSchemaUnSupported true, so any parse failure returns code
        /// 725 with the exception's message and stack trace.
        /// </summary>
        private OperationDetail SaveJsonFormSchemaToCache(string jsonFormSchema)
        {
            bool isFormSchemaUnSupported = true;

            IFormSchema formSchema = null;
            string ex_message = null;
            string ex_stackTrace = null;
            try
            {
                formSchema = _formsSchemaService.JsonToFormSchema(jsonFormSchema);
                isFormSchemaUnSupported = false;
            }
            catch (ResolutionFailedException ex)
            {
                _loggingService.Debug("SaveJsonFormSchemaToCache=>: " + ex.StackTrace);
                ex_message = ex.Message;
                ex_stackTrace = ex.StackTrace;
                //eat up this exception - This indicates that we do not support this schema version
            }
            catch (Exception ex)
            {
                _loggingService.Debug("SaveJsonFormSchemaToCache=>: " + ex.StackTrace);
                ex_message = ex.Message;
                ex_stackTrace = ex.StackTrace;
                //eat upt this exception
            }

            if (isFormSchemaUnSupported)
                return new OperationDetail(725, ex_message, ErrorSource.JsonResponse, ex_stackTrace);

            CachedFormSchema cachedFormSchema = new CachedFormSchema()
            {
                PublishedId = formSchema.PublishedId,
                SchemaVersion = formSchema.SchemaVersion,
                JsonFormSchema = jsonFormSchema
            };

            try
            {
                _dataService.InsertOrReplace(cachedFormSchema, true);
            }
            catch (Exception ex)
            {
                // A failure while storing returns code 999 with the exception instead of throwing.
                return new OperationDetail(999, ex);
            }
            return new OperationDetail();
        }

        public IList<FormItem> GetFormItems(int employeeId, int dutyId, FormTypeQuery typeQuery = FormTypeQuery.AdhocFormQuery, int incidentTypeId = 0)
        {
            return _dataService.GetForms(employeeId, dutyId, typeQuery, incidentTypeId);
        }

        /// <summary>
        /// Populates each item from the cache without submissions and returns only the items whose
        /// load state was not LoadOk. The flag is true exactly when that list is non-empty.
        /// </summary>
        public (bool isAnyFormLoadError, IList<FormItem> formItems) PartiallyPopulateForms(IList<FormItem> formItems)
        {
            bool isAnyFormLoadError = false;
            List<FormItem> formWithErrors = new List<FormItem>(3);
            foreach (FormItem formItem in formItems)
            {
                FormLoadState formLoaded = PopulateForm(formItem);
                if (formLoaded != FormLoadState.LoadOk)
                {
                    formWithErrors.Add(formItem);
                    isAnyFormLoadError = true;
                }
            }
            return (isAnyFormLoadError, formWithErrors);
        }

        /// <summary>
        /// Works only from the cached schema, so it must follow a download of missing schemas. A
        /// null item returns UnexpectedError and nothing is changed, while a missing published id
        /// is recorded on the item as UnexpectedError. Otherwise the cache state is stored on the
        /// item, and population runs only when that state is LoadOk.
        /// </summary>
        public FormLoadState PopulateForm(FormItem formItem, bool deepPopulation = false)
        {
            if (formItem == null)
                return FormLoadState.UnexpectedError;

            if (!formItem.PublishedId.HasValue)
            {
                formItem.LoadState = FormLoadState.UnexpectedError;
                return FormLoadState.UnexpectedError;
            }

            Guid publishedId = formItem.PublishedId.Value;
            (IFormSchema formSchema, FormLoadState loadState) = GetFormSchemaFromCache(publishedId);
            formItem.LoadState = loadState;

            if (formSchema == null || loadState != FormLoadState.LoadOk)
                return loadState;

            IVersionedFormRetriever formRetriever = GetVersionedFormRetriever(formSchema.SchemaVersion);

            // With no retriever for the schema version, the item keeps LoadOk but is not
            // populated.
            if (formRetriever != null)
            {
                formRetriever.PartiallyPopulateForm(formSchema, formItem);
            }

            // Deep population also loads the saved submission, from the cache or from the
            // versioned retriever, and fills the item from both the schema and the submission.
            if (deepPopulation)
            {
                IFormSchemaSubmission formSchemaSubmission = GetFormSchemaSubmissionFromCache(formItem.SubmissionId, publishedId, formSchema.SchemaVersion);
                if (formRetriever != null)
                {
                    formRetriever.FullyPopulateForm(formSchema, formSchemaSubmission, formItem);
                }
            }
            // Returns the item's state rather than the local one, so the caller gets whatever the
            // item holds after population.
            return formItem.LoadState;
        }

        private IVersionedFormRetriever GetVersionedFormRetriever(string schemaVersion)
        {
            var nameSpace = "BrivaVan.Features.Form";
            var className = "FormRetrieverV" + schemaVersion.VersionToVersionName();

            // Type.GetType with a namespace-qualified name and no assembly name searches only the
            // calling assembly and mscorlib, so a versioned retriever must live in this assembly
            // under BrivaVan.Features.Form. A schema version with no matching class yields null
            // rather than an error, and the form is left with only its cached load state.
            var type = Type.GetType(nameSpace + "." + className);

            if (type != null)
            {
                // A new instance is created on each call and needs a public constructor that
                // accepts the auto mapper.
                var instance = Activator.CreateInstance(type, _autoMapper);
                return (IVersionedFormRetriever)instance;
            }
            return null;
        }

        /// <summary>
        /// Passes straight to the schema service; it is the counterpart of the JSON parsing used
        /// when reading cached submissions.
        /// </summary>
        public string FormSubmissionToJson(IFormSchemaSubmission formSchemaSubmission)
        {
            return _formsSchemaService.FormSubmissionToJson(formSchemaSubmission);
        }

        #endregion Public Methods

        #region Public Enums

        /// <summary>
        /// Default is only an initial value; GetFormSchemaFromCache always replaces it before
        /// returning.
        /// </summary>
        public enum FormLoadState
        {
            Default,
            LoadOk,
            UnexpectedError,
            NotInCache,
            SchemaNotSupported
        }

        #endregion Public Enums
    }
}
