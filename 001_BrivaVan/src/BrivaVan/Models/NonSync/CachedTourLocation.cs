using System;
using SQLite;

namespace BrivaVan.Models.NonSync
{
    /// <summary>
    /// The shuffled order of a checkpoint of a started random tour, kept in the cache database so
    /// the tour keeps its order until it is completed. Mapped to and from TourLocation by
    /// AutoMapper, so only the order is carried back.
    /// </summary>
    [Table("CachedTourLocation")]
    public class CachedTourLocation
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Indexed]
        public Guid TourId { get; set; }

        public Guid TourDefinitionLocationId { get; set; }

        public int Order { get; set; }

        /// <summary>
        /// Duty the tour was started in.
        /// </summary>
        public string DutyId { get; set; }
    }
}
