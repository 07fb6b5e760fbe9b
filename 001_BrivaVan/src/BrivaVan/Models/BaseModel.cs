using System;
using System.Collections.Generic;
using System.ComponentModel;
using SQLite;

namespace BrivaVan.Models
{
    /// <summary>
    /// Base of the table models: setters store through SetProperty, which raises PropertyChanged
    /// while NotifyIfPropertiesChange is on. Table models turn it off in their constructors so
    /// that rows read by SQLite-net raise nothing.
    /// </summary>
    public class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public BaseModel()
        {
            NotifyIfPropertiesChange = true;
        }

        /// <summary>
        /// When false, SetProperty still stores the value but raises no PropertyChanged. Not a
        /// column.
        /// </summary>
        [Ignore]
        public bool NotifyIfPropertiesChange { get; set; }

        /// <summary>
        /// Stores value through storeValue when it differs from backingStore (the current value)
        /// and returns true; returns false and does nothing when they are equal.
        /// </summary>
        protected bool SetProperty<T>(T backingStore, T value, Action<T> storeValue, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
            {
                return false;
            }

            storeValue(value);

            if (NotifyIfPropertiesChange)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            return true;
        }
    }
}
