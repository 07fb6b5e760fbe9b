/*
 * Orientation contract: force landscape left, landscape right or portrait, toggle EnableLandScape,
 * and read the requested CurrentOrientation.
 */
using BrivaVan.Settings;

namespace BrivaVan.Interfaces
{
    public interface IOrientationHandler
    {
        void ForceLandScapeLeft();
        void ForceLandScapeRight();
        void ForcePortrait();
        bool EnableLandScape { get; set; }
        CurrentOrientation GetRequestedOrientation();
    }
}
