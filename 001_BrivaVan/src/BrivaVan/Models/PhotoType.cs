namespace BrivaVan.Models
{
    /// <summary>
    /// Ids of ServiceDelivery_FileTypeConstants rows, stored in the FileType column of the media
    /// logs.
    /// </summary>
    public enum PhotoType
    {
        Photo = 4
    }
}
