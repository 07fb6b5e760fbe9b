/*
 * Supplies media-plugin camera options: presets named by file for selfies, ID badges and photos,
 * and plain front and rear presets.
 */
using Plugin.Media.Abstractions;

namespace BrivaVan.Interfaces
{
    public interface ICameraOptionsService
    {
        StoreCameraMediaOptions GetSelfieSettings(string filename);
        StoreCameraMediaOptions GetIdBadgeSettings(string filename);
        StoreCameraMediaOptions GetPhotosSettings(string filename);
        StoreCameraMediaOptions GetSimpleFrontCameraSettings();
        StoreCameraMediaOptions GetSimpleRearCameraSettings();
    }
}
