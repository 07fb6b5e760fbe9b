using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using BrivaVan.Models;
using BrivaVan.Models.Forms.UI;
using BrivaVan.Models.Sync;
using BrivaVan.ViewModels;

namespace BrivaVan.Interfaces
{
    /// <summary>
    /// Records visited and missed tour locations with comments, photos and forms.
    /// </summary>
    public interface ISaveTourLocationWorkFlow
    {
        /// <summary>
        /// A failure reason id is nullable; it is expected only when a location was not visited.
        /// </summary>
        Task<OperationResult> Execute(GPSData gpsData, IList<TourLocation> locationsNotVisited, bool isVisited, string comment, bool tagScanned, int? failureReasonId, IList<PhotoItem> photosList, FormItem formItem = null);
        /// <summary>
        /// Saves the log for a single location; touch-and-go tours are flagged separately.
        /// </summary>
        Task<OperationResult> LocationLogSaveWorkFlow(GPSData gpsData, TourLocation _tourLocation, bool IsVisited, string _comments, bool _tagScanned, TourLocationFailureReasons SelectedFailureReason, ObservableCollection<PhotoItem> _photosList, bool IsTouchAndGoTour = false, FormItem formItem = null);
    }
}
