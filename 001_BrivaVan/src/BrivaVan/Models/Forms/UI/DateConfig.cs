using System;

namespace BrivaVan.Models.Forms.UI
{
    /// <summary>
    /// The answer limits of a date question (DateField). A limit the schema leaves out is DateTime.MinValue.
    /// </summary>
    public class DateConfig
    {
        public DateTime MinDate { get; set; }
        public DateTime MaxDate { get; set; }
        public bool AllowTimeEntry { get; set; }
    }
}
