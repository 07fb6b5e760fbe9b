/*
 * Saves a service-delivery incident, a log entry for it and media rows for its photos to the local
 * data service, then optionally stores a completed form submission and renames and uploads the
 * photo files. Execute drives the sequence and converts any exception into code 995 with TryAgain.
 * SaveServiceDeliveryIncident logs and rethrows, so Execute owns the result. The data service is
 * taken from the Xamarin.Forms DependencyService rather than from the constructor arguments.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using BrivaVan.Features.Form;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.Forms.UI;
using BrivaVan.Settings;
using BrivaVan.Utilities;
using BrivaVan.ViewModels;
using Xamarin.Forms;
using IDataService = BrivaVan.Data.IDataService;

namespace BrivaVan.Features.ServiceDelivery
{
	public class SaveIncidentWorkflow : ISaveIncidentWorkflow
	{
		private readonly IApplicationProperties _applicationProperties;
		private readonly IFileUploadDownloadService _fileUploadService;
		private readonly IDataService _dataService;
		private readonly ILoggingService _loggingService;
		private readonly ISaveFormSubmissionWorkflow _saveFormSubmissionWorkflow;
		private readonly ITranslator _translator;

		public SaveIncidentWorkflow(IApplicationProperties applicationProperties,
			IFileUploadDownloadService fileUploadService,
			ILoggingService loggingService,
			ISaveFormSubmissionWorkflow saveFormSubmissionWorkflow,
			ITranslator translator)
		{
			_applicationProperties = applicationProperties;
			_fileUploadService = fileUploadService;
			_dataService = DependencyService.Get<IDataService>();
			_loggingService = loggingService;
			_saveFormSubmissionWorkflow = saveFormSubmissionWorkflow;
			_translator = translator;
		}

		public async Task<OperationResult> Execute(bool isNewIncident, ServiceDelivery_Incidents incident, 
			string comment, int statusId, PhotoItem[] photoItems, int employeeId, int baseStatus, FormItem formItem, GPSData gPSData)
		{
			OperationResult result;
			try
			{
				var incidentLog = SaveServiceDeliveryIncident(isNewIncident, incident, 
					comment, statusId, photoItems, employeeId, gPSData);
				
				result = incidentLog == null
					? new OperationResult(new OperationDetail(995, "TryAgain"))
					: new OperationResult(new OperationDetail(0, "Saved"));

				// The form submission is stored only when the incident save succeeded, baseStatus
				// is 2 or higher and the form is Completed; a null formItem skips it.
				if (!result.OperationDetail.IsError && baseStatus >= 2)
				{
					if (formItem?.Status == FormState.Completed)
					{
						var formSubmission = _saveFormSubmissionWorkflow.UpdateFormItem(formItem, formItem.Status, true);
						_dataService.InsertOrUpdateVersionedItem(formSubmission);
					}
				}

				// Runs only with at least two photo items, the same condition used for the media
				// rows, and temp files are renamed before the directory is uploaded. The upload's
				// own OperationResult is not used, but an exception here turns the result into 995
				// even though the database writes above have already happened.
				if(photoItems != null && photoItems.Length > 1)
				{
					await FileExtensions.RenameTempFiles("incident_photos").ConfigureAwait(false);
					await UploadIncidentPhotos().ConfigureAwait(false);
				}
						
			}
			catch (Exception ex)
			{
				_loggingService.Trace($"SaveServiceDeliveryIncident Exception Occured -> {ex.Message}");
				_loggingService.Debug($"SaveServiceDeliveryIncident Exception Occured -> {ex.Message}");
				result = new OperationResult(new OperationDetail(995, ex, "TryAgain"));
			}

			return result;
		}

		private ServiceDelivery_IncidentLogs SaveServiceDeliveryIncident(bool isNewIncident, ServiceDelivery_Incidents incident, 
			string comment, int statusId, PhotoItem[] photoItems, int employeeId, GPSData gpsData)
		{
			try
			{
				// The incident is written before its log so the log can carry the incident's Id
				// and LastUpdated.
				_dataService.InsertOrUpdateVersionedItem(incident, isNewIncident);
				var log = CreateNewIncidentLog(isNewIncident, incident.Id, incident.LastUpdated, comment, statusId, employeeId, gpsData);
				SaveNewLog(log);

				if (photoItems != null && photoItems.Length > 1)
				{
					InsertAllIncidentMediasLog(log.Id, photoItems);
				}

				return log;
			}
			catch (Exception ex)
			{
				_loggingService.Trace($"SaveServiceDeliveryIncident Exception Occured -> {ex.Message}");
				_loggingService.Debug($"SaveServiceDeliveryIncident Exception Occured -> {ex.Message}");
				// Rethrown so Execute maps the failure to 995; the message is therefore logged
				// here and again in Execute.
				throw;
			}
		}

		private ServiceDelivery_IncidentLogs CreateNewIncidentLog(bool isNewIncident, Guid incidentId, DateTime incidentLastUpdated,
			string comment, int statusId, int employeeId, GPSData gPSData)
		{
			// A new incident's log shares the incident's own LastUpdated. Otherwise the time is
			// UTC now shifted by the value under DateTimeDiffSecs, e.g. a value of 30 gives now
			// plus 30 seconds.
			var lastUpdated = isNewIncident
				? incidentLastUpdated
				: DateTime.UtcNow.AddSeconds((double)_applicationProperties.GetValueForKey("DateTimeDiffSecs"));
			return new ServiceDelivery_IncidentLogs
			{
				Comments = comment,
				IncidentId = incidentId,
				LastUpdated = lastUpdated,
				StatusId = statusId,
				EmployeeId = employeeId,
				GPSLatitude = (decimal?)gPSData.Lat,
				GPSLongitude = (decimal?)gPSData.Lng
			};
		}

		private void SaveNewLog(ServiceDelivery_IncidentLogs log)
		{
			_loggingService.Trace($"SaveNewLog - About to insert new incident log into db");
			_dataService.InsertOrUpdateVersionedItem(log, true);
		}

		private ServiceDelivery_IncidentLogs_Media CreateNewIncidentMediaLog(string filename, Guid logId)
		{
			// The display name drops only the last extension: photo_1.jpg gives photo_1, a.b.jpg
			// gives a.b, and a name with no dot is kept whole.
			var lastDotIndex = filename.LastIndexOf('.');
			var displayName = lastDotIndex == -1 ? filename : filename.Substring(0, lastDotIndex);
			return new ServiceDelivery_IncidentLogs_Media
			{
				FileName = filename,
				FileType = (int)PhotoType.Photo,
				LogId = logId,
				DisplayName = displayName
			};
		}

		private void InsertAllIncidentMediasLog(Guid logId, PhotoItem[] photoItems)
		{
			_loggingService.Trace($"Inserting incident media logs into db table");
			foreach (var photoItem in photoItems)
			{
				// Items without a path are skipped, so the media row count can be lower than the
				// array length.
				if (string.IsNullOrEmpty(photoItem.PhotoPath))
					continue;

				// Every temp_ occurrence is removed from the file name, e.g. a path ending in
				// temp_x.jpg is stored as x.jpg.
				var filename = Path.GetFileName(photoItem.PhotoPath).Replace("temp_", string.Empty);
				_dataService.Insert(CreateNewIncidentMediaLog(filename, logId));
			}
		}

		public async Task<OperationResult> UploadIncidentPhotos()
		{
			var opDetail = await _fileUploadService.UploadPhotosFromDirectory(ServiceType.Incident).ConfigureAwait(false);
			return new OperationResult(string.Empty, opDetail);
		}
	}
}
