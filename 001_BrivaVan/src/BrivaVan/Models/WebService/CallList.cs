/*
 * Describes one call entry with its ids, type, PIN, employee and scheduled times.
 */
using System;

namespace BrivaVan.Models.WebService
{
    public class CallList
    {
        public int id { get; set; }
        public int type { get; set; }
        public int pin { get; set; }
        public int employeeId { get; set; }
        public DateTime preTime { get; set; }
        public DateTime operationalTime { get; set; }
        public DateTime postTime { get; set; }

        /// <summary>
        /// Unlike the other three times, actualTime is nullable, so it can stay null while no
        /// actual time exists.
        /// </summary>
        public DateTime? actualTime { get; set; }

    }
}
