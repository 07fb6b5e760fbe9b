/*
 * Wraps one photo path and raises PropertyChanged only when the stored path text actually changes,
 * so bound views refresh on real edits.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace BrivaVan.ViewModels
{
    /// <summary>
    /// Represents a single photo - a path to the photo
    /// </summary>
    public class PhotoItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string PhotoPath
        {
            get { return _photoPath; }
            set
            {
                // The ordinal, null-tolerant comparison means assigning identical text raises no
                // event.
                if (!string.Equals(_photoPath, value))
                {
                    _photoPath = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs(nameof(PhotoPath)));
                }
            }
        }
        private string _photoPath = string.Empty;
    }
}
