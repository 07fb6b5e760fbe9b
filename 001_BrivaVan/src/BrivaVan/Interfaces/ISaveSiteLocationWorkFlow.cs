/*
 * Synchronous site-location save that returns an OperationResult; the parent id and GPS
 * coordinates may be null, while the location Guid may not.
 */
using System;
using BrivaVan.Models;
using BrivaVan.Models.Sync;

namespace BrivaVan.Interfaces
{
    public interface ISaveSiteLocationWorkFlow
    {
        OperationResult Execute(string locName, string locNotes, LocationType locType, LocationTagType tagType, string tagCode, Guid? parentId, Guid locId, double? gpsLatitude, double? gpsLongitude, bool isTourPoint, bool isInactive, bool isUpdate);
    }
}
