/*
 * Declares file name builders for ID cards and selfies, incident photos keyed by incident type,
 * and tour location photos keyed by title.
 */
namespace BrivaVan.Interfaces
{
    public interface IFilenameGenerationService
    {
        string GetIdCardFilename();
        string GetIncidentPhotoFilename(string incidentType);
        string GetTourLocationPhotoFilename(string title);
        string GetSelfieFilename();
    }
}
