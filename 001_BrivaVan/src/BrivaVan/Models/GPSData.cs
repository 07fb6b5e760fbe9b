/*
 * Plain fields for a latitude, a longitude and a location age.
 */
namespace BrivaVan.Models
{
    public class GPSData
    {
        public double Lat;
        public double Lng;
        public long LocationAge;
    }
}
