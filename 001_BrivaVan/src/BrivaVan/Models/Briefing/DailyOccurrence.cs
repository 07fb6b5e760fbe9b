/*
 * Holds one briefing log entry with optional ids, names, status and a nested History list of the
 * same type. AllowNavigating and TextDecoration send their writes through the base class's
 * SetProperty, passing the current value, the new one, a lambda that stores it and a name string.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace BrivaVan.Models.Briefing
{
    public class DailyOccurrence : BaseModel
    {
        public int EntryType { get; set; }
        public Guid? Id { get; set; }
        public Guid? LogId { get; set; }
        public int? TypeId { get; set; }
        public string TypeName { get; set; }
        public string Icon { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
        public int? EmployeeId { get; set; }
        public string EmployeeName { get; set; }
        public int? UserId { get; set; }
        public string UserName { get; set; }
        public DateTime LastUpdated { get; set; }
        public IList<DailyOccurrence> History { get; set; }

        private bool _allowNavigating;
        public bool AllowNavigating
        {
            get => _allowNavigating;
            set => SetProperty(_allowNavigating, value, val => _allowNavigating = val, AllowNavigating_PropertyName);
        }

        private TextDecorations _textDecoration;
        public TextDecorations TextDecoration
        {
            get => _textDecoration;
            set => SetProperty(_textDecoration, value, val => _textDecoration = val, TextDecoration_PropertyName);
        }

        /// <summary>
        /// These name strings must match the property names exactly. They are instance field
        /// initialisers, so they are set before any setter in an object initializer can run.
        /// </summary>
        private String AllowNavigating_PropertyName = "AllowNavigating";
        private string TextDecoration_PropertyName = "TextDecoration";
    }
}
