/*
 * Writes tour location logs for one or more tour locations, with optional photo media rows and
 * photo upload, and can mark a form submission. Execute builds one log per location, then chooses
 * a path by count. Two or more locations are saved as one batch with no photos. Exactly one goes
 * through RunNonUiWorkflow without the connectivity check, where photo handling happens and thrown
 * exceptions become code 999. None only updates the form item. LocationLogSaveWorkFlow wraps a
 * single location, so it always takes the one-location path.
 */
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using BrivaVan.Features.Form;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.Forms.UI;
using BrivaVan.Models.Sync;
using BrivaVan.Settings;
using BrivaVan.Utilities;
using BrivaVan.ViewModels;
using Xamarin.Forms;
using IDataService = BrivaVan.Data.IDataService;

namespace BrivaVan.Features.ServiceDelivery
{
	public class SaveTourLocationWorkFlow : ISaveTourLocationWorkFlow
	{
		#region fields

		private readonly IApplicationProperties _applicationProperties;
		private readonly IDataService _dataService;
		private readonly ILoggingService _loggingService;
		private readonly IFileUploadDownloadService _fileUploadService;
		private readonly ILocationProvider _locationProvider;
		private readonly IConfigurationManager _configurationManager;
		private readonly IFeatureBaseWorkflow _featureBaseWorkflow;
		private readonly IAlertService _alertService;
		private readonly ITranslator _translator;
		private readonly INavigationService _navigationService;
		private readonly ISaveFormSubmissionWorkflow _saveFormSubmissionWorkflow; 

		#endregion

		public SaveTourLocationWorkFlow(IApplicationProperties applicationProperties,
			ILoggingService loggingService,
			IFileUploadDownloadService fileUploadService,
			ILocationProvider locationProvider,
			IConfigurationManager configurationManager,
			IFeatureBaseWorkflow featureBaseWorkflow,
			IAlertService alertService,
			ITranslator translator,
			INavigationService navigationService,
			ISaveFormSubmissionWorkflow saveFormSubmissionWorkflow)
		{
			_applicationProperties = applicationProperties;
			_dataService = DependencyService.Get<IDataService>();
			_loggingService = loggingService;
			_fileUploadService = fileUploadService;
			_locationProvider = locationProvider;
			_configurationManager = configurationManager;
			_featureBaseWorkflow = featureBaseWorkflow;
			_alertService = alertService;
			_translator = translator;
			_navigationService = navigationService;
			_saveFormSubmissionWorkflow = saveFormSubmissionWorkflow;
		}
		
		
		
		private async Task<OperationResult> SaveTourLocationLog(ServiceDelivery_TourLocationLog log, PhotoItem[] photoItems)
		{
			
			// The save result is decided before photo handling, and the photo steps still run when
			// the save failed. An exception from renaming or uploading propagates to
			// RunNonUiWorkflow instead of being returned here.
			var saveResult = SaveLocationLog(log);
			var result = saveResult ? new OperationResult(new OperationDetail(0, "Saved"))
				: new OperationResult(new OperationDetail(993, "TryAgain"));
			// Requires at least two photo items. Media rows are inserted before the temp files are
			// renamed and the tour directory is uploaded, and the upload's OperationResult is not
			// used.
			if (photoItems != null && photoItems.Length > 1)
			{			
				InsertAllTourLocationMediasLog(log.Id, photoItems);
				await FileExtensions.RenameTempFiles("tour_location_photos").ConfigureAwait(false);
				await UploadTourPhotos().ConfigureAwait(false);
			}
			return result;
		}

		private OperationResult SaveTourLocationLog(IList<object> logs)
		{
			if (!SaveLocationlogs(logs))
			{
				return new OperationResult(new OperationDetail(993, "TryAgain"));
			}
			return new OperationResult(new OperationDetail(0, "Saved"));
		}

		private bool SaveLocationlogs(IList<object> logs)
		{
			_loggingService.Trace($"Saving location logs into db");
			try
			{
				// The whole list goes in one call; any exception yields false and code 993
				// upstream.
				_dataService.InsertListOfVersionedItem(logs);
				return true;

			}
			catch (Exception e)
			{
				_loggingService.Trace($"Saving location logs into db failed . Because.. {e.StackTrace}");
				return false;
			}
		}

		private bool SaveLocationLog(ServiceDelivery_TourLocationLog log)
		{
			_loggingService.Trace($"Saving location log into db");
			try
			{
				_dataService.InsertOrUpdateVersionedItem(log, true);
				return true;
			}
			catch (Exception e)
			{
				_loggingService.Trace($"Saving location log into db failed . Because.. {e.StackTrace}");
				return false;
			}
		}

		public async Task<OperationResult> Execute(GPSData gpsData, IList<TourLocation> locationsNotVisited, bool isVisited, string comment,
			bool tagScanned, int? failureReasonId, IList<PhotoItem> photosList, FormItem formItem = null)
		{
			// Throws if the current duty id is not a number; this is outside any try, so the
			// exception reaches the caller.
			var dutyId = int.Parse(_configurationManager.PunchResponseData.DutyId);
			var photoItems = photosList?.ToArray();
			IList<object> logs = new List<object>();
			// Every log in the batch shares the same visit flag, comment, tag scan flag, GPS
			// position and failure reason; only location-specific ids and names differ.
			foreach (var tourLocation in locationsNotVisited)
			{
				var log = CreateTourLocationLog(tourLocation.TourDefinitionLocationId, tourLocation.TourId,
					dutyId, isVisited, comment, tagScanned, (decimal)gpsData.Lat, (decimal)gpsData.Lng, failureReasonId, tourLocation.Name, tourLocation.TypeId, tourLocation.TagTypeId);
				logs.Add(log);
			}

			OperationResult result;
			
			// Count() here equals logs.Count, since one log is added per location.
			if (locationsNotVisited.Count() > 1)
            {
				result = SaveTourLocationLog(logs);
            }
            else if(logs.Count > 0)
            {
				// The false argument skips the connectivity check, so the local save is attempted
				// regardless of connectivity.
				result = await _featureBaseWorkflow.RunNonUiWorkflow(() => {
					return SaveTourLocationLog((ServiceDelivery_TourLocationLog)logs[0],
				photoItems);
				}, false).ConfigureAwait(false);
			}else
            {
				result = new OperationResult(new OperationDetail(0, "Saved"));
				// Only the empty-location path updates the form item, and the submission returned
				// by UpdateFormItem is not stored here.
				if(formItem != null)
                {
					_saveFormSubmissionWorkflow.UpdateFormItem(formItem, formItem.Status, true);
				}
			}

			return result;

		}

		private ServiceDelivery_TourLocationLog CreateTourLocationLog(Guid tourDefinitionLocationId, Guid tourId,
			int dutyId, bool visited, string comments, bool tagScanned, decimal gpsLatitude, decimal gpsLongitude, int? failureReasonId, string name,
            int? typeId, int? tagTypeId)
		{
			
			var lastUpdated = DateTime.UtcNow.AddSeconds((double)_applicationProperties.GetValueForKey("DateTimeDiffSecs"));
			// The type and tag type ids are looked up so the log records their text values; a null
			// id leaves the matching field null.
			var type = typeId.HasValue ? _dataService.GetLocationType(typeId.Value) : null;
			var tagType = tagTypeId.HasValue ? _dataService.GetTagType(tagTypeId.Value) : null;
			return new ServiceDelivery_TourLocationLog
			{
				TourDefinitionLocationId = tourDefinitionLocationId,
				TourId = tourId,
				DutyId = dutyId,
				LastUpdated = lastUpdated,
				Visited = visited,
				Comments = comments,
				TagScanned = tagScanned,
				GPSLatitude = gpsLatitude,
				GPSLongitude = gpsLongitude,
				FailureReasonId = failureReasonId,
				TourLocationName = name,
				TourLocationType = type?.Type,
				TourLocationTagType = tagType?.TagType
			};
		}

		private ServiceDelivery_TourLocationMediaLog CreateNewTourLocationMediaLog(string filename, Guid logId)
		{
			// Only the last extension is cut, e.g. scan.2.png gives scan.2, and a name without a
			// dot is kept whole.
			var lastDotIndex = filename.LastIndexOf('.');
			var displayName = lastDotIndex == -1 ? filename : filename.Substring(0, lastDotIndex);
			return new ServiceDelivery_TourLocationMediaLog
			{
				FileName = filename,
				FileType = (int)PhotoType.Photo,
				LocationLogId = logId,
				DisplayName = displayName
			};
		}

		private void InsertAllTourLocationMediasLog(Guid logId, PhotoItem[] photoItems)
		{
			_loggingService.Trace($"Inserting incident media logs into db table");
			foreach (var photoItem in photoItems)
			{
				if (string.IsNullOrEmpty(photoItem.PhotoPath))
					continue;

				// Null or empty paths are skipped above; every temp_ is removed from the file name
				// before it is stored.
				var filename = System.IO.Path.GetFileName(photoItem.PhotoPath).Replace("temp_", string.Empty);
				_dataService.Insert(CreateNewTourLocationMediaLog(filename, logId));
			}
		}


		public async Task<OperationResult> UploadTourPhotos()
		{
			var opDetail = await _fileUploadService.UploadPhotosFromDirectory(ServiceType.Tour).ConfigureAwait(false);
			return new OperationResult(string.Empty, opDetail);
		}

		public async Task<OperationResult> LocationLogSaveWorkFlow(
			GPSData gpsData,
			TourLocation _tourLocation,
			bool IsVisited,
			string _comments,
			bool _tagScanned,
			TourLocationFailureReasons SelectedFailureReason,
			ObservableCollection<PhotoItem> _photosList,
            bool IsTouchAndGoTour = false,
			FormItem formItem = null)
        {
			IList<TourLocation> locations = new List<TourLocation>();
			locations.Add(_tourLocation);
			// The failure reason id is sent only for unvisited locations, and a null
			// SelectedFailureReason also gives null. ConfigureAwait(true) resumes on the captured
			// context.
			var result = await Execute(gpsData,
							locations,
							IsVisited,
							_comments,
							_tagScanned,
							IsVisited ? (int?)null : SelectedFailureReason?.Id,
							_photosList,
							formItem)
				.ConfigureAwait(true);

			return result;
		}
	}

}
