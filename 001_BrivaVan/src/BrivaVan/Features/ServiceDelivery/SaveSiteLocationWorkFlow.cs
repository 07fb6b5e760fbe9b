/*
 * Builds a site location record from form values and either inserts or updates it in the local
 * data service, reporting code 0 with Saved or code 994 with TryAgain. Only the database write is
 * guarded. CreateSiteLocation runs outside SaveLocation's try, so an exception while building the
 * record, for example when SiteDetailsResponseData is null, reaches the caller of Execute.
 */
using System;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.Sync;
using BrivaVan.Settings;
using Xamarin.Forms;
using IDataService = BrivaVan.Data.IDataService;

namespace BrivaVan.Features.ServiceDelivery
{
	public class SaveSiteLocationWorkFlow : ISaveSiteLocationWorkFlow
	{
		private readonly IApplicationProperties _applicationProperties;
		private readonly IDataService _dataService;
		private readonly ILoggingService _loggingService;
		private readonly IFileUploadDownloadService _fileUploadService;
		private readonly ILocationProvider _locationProvider;
		private readonly IConfigurationManager _configurationManager;
		private readonly IFeatureBaseWorkflow _featureBaseWorkflow;
		private readonly ITranslator _translator;

		public SaveSiteLocationWorkFlow(IApplicationProperties applicationProperties,
			ILoggingService loggingService,
			IFileUploadDownloadService fileUploadService,
			ILocationProvider locationProvider,
			IConfigurationManager configurationManager,
			IFeatureBaseWorkflow featureBaseWorkflow,
			ITranslator translator)
		{
			_applicationProperties = applicationProperties;
			_dataService = DependencyService.Get<IDataService>();
			_loggingService = loggingService;
			_fileUploadService = fileUploadService;
			_locationProvider = locationProvider;
			_configurationManager = configurationManager;
			_featureBaseWorkflow = featureBaseWorkflow;
			_translator = translator;
		}

		/// <summary>
		/// Returns false instead of throwing so Execute can map a failed write to 994; only the
		/// stack trace is logged.
		/// </summary>
		private bool SaveLocation(ServiceDelivery_Location loc,bool isUpdate)
		{
			_loggingService.Trace($"Saving location into db");
			try
			{
				// The caller decides between Update and Insert; locId becomes the record Id in
				// both cases.
				if (isUpdate)
				{
					_dataService.Update(loc);
				}
				else
				{
				  _dataService.Insert(loc);
				}
				return true;
			}
			catch(Exception e)
			{
				_loggingService.Trace($"Saving location into db failed . Because.. {e.StackTrace}");
				return false;
			}
		}

		private ServiceDelivery_Location CreateSiteLocation(string locName, string locNotes, LocationType locType, LocationTagType tagType,
			string tagCode, Guid? parentId, Guid locId, double? gpsLatitude, double? gpsLongitude, bool isTourPoint, bool isInactive)
		{
			// An empty tag code is stored as null. The type ids come from the optional
			// LocationType and LocationTagType objects, so a null object leaves its id null.
			// SiteId always comes from the configuration manager's current site details.
			return new ServiceDelivery_Location
			{
				TagCode = string.IsNullOrEmpty(tagCode) ? null : tagCode,
				Inactive = isInactive,
				TypeId = locType?.Id,
				ParentId = parentId,
				SiteId = _configurationManager.SiteDetailsResponseData.Id,
				Name = locName,
				Notes = locNotes,
				GPSLatitude = (decimal?)gpsLatitude,
				GPSLongitude = (decimal?)gpsLongitude,
				TourPoint = isTourPoint,
				TagTypeId = tagType?.Id,
				Id = locId
			};
		}

		public OperationResult Execute(string locName, string locNotes, LocationType locType, LocationTagType tagType,
			string tagCode, Guid? parentId, Guid locId, double? gpsLatitude, double? gpsLongitude, bool isTourPoint, bool isInactive, bool isUpdate)
		{
			var siteLocation = CreateSiteLocation(locName, locNotes, locType, tagType, tagCode, parentId, locId, gpsLatitude, gpsLongitude, isTourPoint, isInactive);

			if (!SaveLocation(siteLocation, isUpdate))
			{
				return new OperationResult(new OperationDetail(994,"TryAgain"));
			}

			return new OperationResult(new OperationDetail(0, "Saved"));
		}	
	}
}
