/*
 * Describes an incident type by name, category and icon, plus display state: a count, an index and
 * a flag for background visibility.
 */
using System;

namespace BrivaVan.Models.Config
{
    public class IncidentType
    {
        public string Name { get; set; }
        public string Category { get; set; }
        public string Icon { get; set; }

        public int Count { get; set; }
        public int Index { get; set; }
        public bool BackgroundVisible { get; set; }
    }
}
