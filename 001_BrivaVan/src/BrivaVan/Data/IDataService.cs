/*
 * Declares the app's data-access contract. It has generic load, insert, update and replace calls
 * that take an untyped object, and typed queries for incidents, tours, site locations, statuses,
 * forms, cached form submissions and photos, heartbeats and briefings. Most general write calls
 * take a cache-database flag. That flag defaults to false, so a caller reaches the cache database
 * only by passing true.
 */
using BrivaVan.Models;
using BrivaVan.Models.Forms.UI;
using System;
using System.Collections.Generic;
using BrivaVan.Models.NonSync;
using BrivaVan.Settings;
using BrivaVan.Models.Sync;

namespace BrivaVan.Data
{
    public interface IDataService
    {
        /// <summary>
        /// The new() constraint means only types with a public parameterless constructor can be
        /// loaded.
        /// </summary>
        IList<T> LoadAll<T>() where T : new();
        /// <summary>
        /// Because item is typed as object, passing an item of the wrong type only fails at run
        /// time, not at compile time.
        /// </summary>
        void Update(object item, bool UseCacheDatabase = false);
        void Insert(object item, bool UseCacheDatabase = false);
        bool HasNeverBeenSynced();
        string DescribeSync(int syncid);
        IList<DutyPageGridItem> GetActiveIncidentTypes(int siteId, bool isFavoriteOnly);
        IList<Incident> GetIncidents(int incidentTypeId);
        /// <summary>
        /// This overload is chosen only when a Guid is passed as the third argument.
        /// </summary>
        IList<TourLocation> GetSiteLocations(string tourId, string siteId, Guid tourDefId);
        IList<CachedTourLocation> GetCachedTourLocations(Guid tourId);
        /// <summary>
        /// A call with just two strings binds here with name set to the empty string, because the
        /// other overload has no default for its Guid.
        /// </summary>
        IList<SiteLocation> GetSiteLocations(string parentId, string siteId, string name = "");
        ServiceDelivery_Location GetSiteLocation(string locationId);
        IList<LocationTagType> GetLocationTagTypes();
        LocationType GetLocationType(int typeId);
        LocationTagType GetTagType(int tagId);
        IList<LocationType> GetLocationTypes();
        TranslatedIncidentTypes GetIncidentType(int incidentId);
        Incident GetIncident(int incidentTypeId);
        IList<TranslatedStatus> GetStatuses(int incidentTypeId, bool isNew);
        ServiceDelivery_Status GetStatus(Guid incidentId);
        bool HasTourStatusHistory(Guid tourId);
        Tour GetTourItem(Guid tourId);
        ZumeroSites GetZumeroSite(string sin);
        bool TableExists(string tableName, bool UseCacheDatabase = false);
        IList<IncidentLog> GetIncidentLogs(Guid incidentId);
        /// <summary>
        /// This returns TourLog items, while GeTourLogs below takes the same Guid but returns
        /// ServiceDelivery_TourLog records.
        /// </summary>
        IList<TourLog> GetTourLogs(Guid tourId);
        IList<Tour> GetAvailableTours(int siteId, int employeeId, int dutyId, bool isAudit = false);
        List<ServiceDelivery_IncidentTypes_Forms> GetIncTypeFormsPublishedIds();
        IList<TourLocationFailureReasons> GetListOfFailureReasons();
        /// <summary>
        /// This accepts the ServiceDelivery_TourLog sequence that GeTourLogs returns, and the
        /// result is nullable, so callers must handle null.
        /// </summary>
        int? CalculateTourDuration(IEnumerable<ServiceDelivery_TourLog> tourLogs);
        IList<ServiceDelivery_TourLog> GeTourLogs(Guid tourId);
        ServiceDelivery_Tour GetTour(Guid tourId);
        Boolean UpdateDurationForTour(Guid tourId);
        void InsertList(IList<object> list, bool UseCacheDatabase = false);
        string GetBackendVersion();
        /// <summary>
        /// isInsert defaults to true, so a call that leaves it out inserts.
        /// </summary>
        void InsertOrUpdateVersionedItem(object item, bool isInsert = true);
        void InsertListOfVersionedItem(IList<object> list);
        void InsertOrReplace(object item, bool UseCacheDatabase = false);
        List<Incident> GetTourIncidents(Guid tourId);
        /// <summary>
        /// Here isInsert has no default, and the cache flag is spelled useCachedDatabase rather
        /// than UseCacheDatabase, so named-argument calls must use this spelling.
        /// </summary>
        void InsertOrUpdate(object item, bool isInsert, bool useCachedDatabase = false);
        void CreateRandomiseTourLocationTable();
        /// <summary>
        /// tourId has no default, so it must be supplied even when hasTourId is false.
        /// </summary>
        void DeleteCachedTourLocation(bool hasTourId, Guid tourId);
        IList<SiteLocation> GetActiveSiteLocationsBySiteIdAndName(string siteId, string name = "");
        IList<TourLocationFailureReasons> GetListOfSkippedReasons();
        void CreateFormsTables();
        /// <summary>
        /// FormTypeQuery is nested in the concrete DataService class, so this interface depends on
        /// that class. A call such as GetForms(employeeId, dutyId) uses AdhocFormQuery,
        /// incidentTypeId 0 and null for all four Guid filters.
        /// </summary>
        IList<FormItem> GetForms(int employeeId, int dutyId, DataService.FormTypeQuery typeQuery = DataService.FormTypeQuery.AdhocFormQuery, int incidentTypeId = 0, Guid? incId = null, Guid? tourDefinitionId = null, Guid? tourId = null, Guid? tourDefinitionLocationId = null);
        CachedFormSchema GetCachedFormSchema(Guid publishedId);

        Boolean UpdateFormDuration(Guid submissionId);

        CachedFormSubmission GetCachedFormSchemaSubmission(Guid submissionId, Guid publishedId);

        /// <summary>
        /// excludedStatus is a plain int rather than the FormSubmissionStatus enum used by
        /// UpdateCachedFormState, so an enum value must be cast before it is passed.
        /// </summary>
        IList<CachedFormSubmission> GetCachedFormSubmissionsToProcess(int excludedStatus);

        /// <summary>
        /// A call with only submissionId sets state Ready and canDelete false.
        /// </summary>
        void UpdateCachedFormState(
            Guid submissionId,
            FormSubmissionStatus state = FormSubmissionStatus.Ready,
            bool canDelete = false);

        Boolean DeleteCachedSubmissionRecords();

        IList<IncidentLog> GetFormlogsFromIncident(Guid incidentId);
        /// <summary>
        /// The key is the four values submissionId, publishedId, sectionId and fieldId, the same
        /// set DeleteCachedFormPhoto takes to remove a photo.
        /// </summary>
        void InsertCachedFormPhoto(Guid submissionId, Guid publishedId, int sectionId, int fieldId, byte[] imageBytes);
        IList<CachedFormPhoto> GetCachedFormPhotos();
        void DeleteCachedFormPhoto(Guid submissionId, Guid publishedId, int sectionId, int fieldId);

        ServiceDelivery_ServiceProfiles GetBriefing(int siteId);

        List<ServiceDelivery_Incidents> GetValidIncidentIdFromActiveIncidentType(List<Guid> incidentGuids);
        Incident GetIncidentThroughIncidentId(Guid incidentId);
        /// <summary>
        /// This returns the same ServiceDelivery_ServiceProfiles type as GetBriefing but takes no
        /// site id.
        /// </summary>
        ServiceDelivery_ServiceProfiles GetHeartbeatInfo();
        ServiceDelivery_Heartbeat GetLatestHeartbeat(int dutyId);
    }
}
