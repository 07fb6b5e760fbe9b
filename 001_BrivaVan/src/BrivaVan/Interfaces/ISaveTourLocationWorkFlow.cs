/*
 * Tour location save contract: Execute takes a list of unvisited locations, and
 * LocationLogSaveWorkFlow takes one location with an optional failure reason, photos, touch-and-go
 * flag and form.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using BrivaVan.Models;
using BrivaVan.Models.Forms.UI;
using BrivaVan.Models.Sync;
using BrivaVan.ViewModels;

namespace BrivaVan.Interfaces
{
    public interface ISaveTourLocationWorkFlow
    {
        Task<OperationResult> Execute(GPSData gpsData, IList<TourLocation> locationsNotVisited, bool checkTagInfo, string comment, bool checkTagType, int? failureReasonId, IList<PhotoItem> photosList = null, FormItem formItem = null);
        /// <summary>
        /// _tagScanned defaults to true, unlike the other flags; an ObservableCollection of photos
        /// also satisfies Execute's IList parameter.
        /// </summary>
        Task<OperationResult> LocationLogSaveWorkFlow(GPSData gpsData, TourLocation tourLocation, bool tagVisited, string comments, bool _tagScanned = true, TourLocationFailureReasons SelectedFailureReason = null, ObservableCollection<PhotoItem> _photosList = null, bool IsTouchAndGoTour = false, FormItem formItem = null);
    }
}
