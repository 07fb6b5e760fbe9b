/*
 * Uploads cached form submissions to the server, notifies a gateway of each success and waits 10
 * seconds between passes while any upload fails. PushPendingSubmissionsToServer is the entry
 * point, and a lock-guarded busy flag lets one push loop run per instance. A call that arrives
 * while that loop runs only marks its own submission Ready for a later pass. Each pass calls
 * PushSubmission, which moves records from Ready or Failed to Pushed or Failed, and from Pushed to
 * NotifiedGateway. Cached submission records are deleted once a pass ends with no failures.
 */
using Xamarin.Forms;
using System;
using BrivaVan.Interfaces;
using BrivaVan.Interfaces.Forms;
using System.Threading.Tasks;
using BrivaVan.Settings;
using BrivaVan.Data;
using Unity;

namespace BrivaVan.Services
{
    public class PushFormSubmission : IPushFormSubmission
    {
        private readonly IDataService _dataService;
        private readonly ILoggingService _loggingService;
        private readonly IFileUploadDownloadService _fileUploadDownloadService;
        private readonly IXamarinFormsDeviceWrapper _device;
        private readonly INetworkManager _networkManager;
        /// <summary>
        /// Pause between passes while at least one upload in the last pass failed.
        /// </summary>
        private const int RETRY_SECONDS = 10;

        /// <summary>
        /// Unity uses this constructor; it takes the data service from the Xamarin.Forms
        /// DependencyService rather than from the container.
        /// </summary>
        [InjectionConstructor]
        public PushFormSubmission(
            ILoggingService loggingService,
            IFileUploadDownloadService fileUploadDownloadService,
            IXamarinFormsDeviceWrapper device,
            INetworkManager networkManager)
        {
            _dataService = Xamarin.Forms.DependencyService.Get<IDataService>();
            _loggingService = loggingService;
            _fileUploadDownloadService = fileUploadDownloadService;
            _device = device;
            _networkManager = networkManager;
        }
        /// <summary>
        /// Takes the data service as a parameter instead of resolving it.
        /// </summary>
        public PushFormSubmission(
            ILoggingService loggingService,
            IFileUploadDownloadService fileUploadDownloadService,
            IXamarinFormsDeviceWrapper device,
            IDataService dataService,
            INetworkManager networkManager)
        {
            _dataService = dataService;
            _loggingService = loggingService;
            _fileUploadDownloadService = fileUploadDownloadService;
            _device = device;
            _networkManager = networkManager;
        }

        /// <summary>
        /// The lock object is static while the flag belongs to each instance.
        /// </summary>
        private static object _pushingSubmissionsLock = new object();
        private bool _busyPushingSubmissions;

        /// <summary>
        /// Every read and write of the busy flag goes through the shared lock.
        /// </summary>
        private bool BusyPushingSubmissions
        {
            get
            {
                lock (_pushingSubmissionsLock)
                {
                    return _busyPushingSubmissions;
                }
            }
            set
            {
                lock (_pushingSubmissionsLock)
                {
                    _busyPushingSubmissions = value;
                }
            }
        }

        /// <summary>
        /// Returns the count of submissions not pushed, which is 0 on every normal return: a busy
        /// call returns 0 at once, and the loop exits only when a pass reports no failures. An
        /// empty SubmissionId marks no particular record. Any other value sets that record to Ready
        /// with the completed flag before pushing.
        /// </summary>
        public async Task<int> PushPendingSubmissionsToServer(Guid SubmissionId = new Guid(), bool completed = false)
        {
            if (BusyPushingSubmissions)
            {
                if (!SubmissionId.Equals(Guid.Empty))
                {
                    _dataService.UpdateCachedFormState(SubmissionId, FormSubmissionStatus.Ready, completed);
                }
                return 0;
            }
            BusyPushingSubmissions = true;

            int CountpendingSubmissionsNotPushed = 0;

            try
            {
                do
                {
                    // When the webservice cannot be reached, the count from the previous pass is
                    // kept. On the first pass it is 0 and the loop ends; after a failed pass it
                    // stays above 0, so the loop waits and checks again.
                    if (_networkManager.CanAccessWebservice(true))
                    {
                        CountpendingSubmissionsNotPushed = await PushSubmission(SubmissionId, completed).ConfigureAwait(false);
                    }

                    if (CountpendingSubmissionsNotPushed > 0)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(RETRY_SECONDS)).ConfigureAwait(false);
                    }
                } while (CountpendingSubmissionsNotPushed > 0);

                // Reached only after a pass with no failed uploads, which includes a first pass
                // where the webservice was unreachable.
                _dataService.DeleteCachedSubmissionRecords();
            }
            catch (OperationCanceledException ex)
            {
                // Both catch blocks log a warning and rethrow; the finally block then clears the
                // busy flag so a later call can push again.
                _loggingService.Warn($"Operation canceled exception occured pushing submission up {ex.Message}");
                throw;
            }
            catch (Exception ex)
            {
                _loggingService.Warn($"Database CachedFormSubmission tabledo not existed {ex.Message}");
                throw;
            }
            finally
            {
                BusyPushingSubmissions = false;
            }
            return CountpendingSubmissionsNotPushed;
        }

        /// <summary>
        /// Processes the batch from GetCachedFormSubmissionsToProcess(1) and returns how many of
        /// its uploads failed. A Ready or Failed record is uploaded and set to Pushed or Failed. A
        /// Pushed record, pushed now or in an earlier pass, is reported to the gateway. It becomes
        /// NotifiedGateway only if that call has no error; otherwise it stays Pushed and does not
        /// count as a failure.
        /// </summary>
        private async Task<int> PushSubmission(Guid SubmissionId = new Guid(), bool completed = false)
        {
            if (!SubmissionId.Equals(Guid.Empty))
            {
                _dataService.UpdateCachedFormState(SubmissionId, FormSubmissionStatus.Ready, completed);
            }

            var CachedFormSubmission = _dataService.GetCachedFormSubmissionsToProcess(1);
            int failedPushes = 0;

            // With a null list the null-conditional Count makes the comparison false, so the loop
            // is skipped and 0 is returned.
            for (var i = 0; i < CachedFormSubmission?.Count; i++)
            {
                var item = CachedFormSubmission[i];
                var submissionId = item.SubmissionId;
                var publishedId = item.PublishedId;
                FormSubmissionStatus status = (FormSubmissionStatus)item.Status;

                if (status == FormSubmissionStatus.Ready || status == FormSubmissionStatus.Failed)
                {
                    var postResponse = await _fileUploadDownloadService.UploadFormSubmission(submissionId, publishedId, item.JsonSubmission).ConfigureAwait(false);
                    status = postResponse.IsError ? FormSubmissionStatus.Failed : FormSubmissionStatus.Pushed;
                    // The completed flag is always passed as false when recording the upload
                    // result.
                    _dataService.UpdateCachedFormState(submissionId, status, false);

                    if (status == FormSubmissionStatus.Failed)
                        failedPushes++;
                }

                if (status == FormSubmissionStatus.Pushed)
                {
                    var responseBoolean = await _fileUploadDownloadService.NotifyGatewayOfSubmissionSuccess(publishedId, submissionId).ConfigureAwait(false);

                    if (!responseBoolean.OperationDetail.IsError)
                    {
                        _dataService.UpdateCachedFormState(submissionId, FormSubmissionStatus.NotifiedGateway, false);
                    }
                }
            }

            return failedPushes;
        }
    }
}
