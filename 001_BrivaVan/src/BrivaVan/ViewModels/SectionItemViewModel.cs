/*
 * Wraps a form section item for data binding, holding a selection flag and an expand/collapse icon
 * name whose changes are announced to bound views.
 */
using System.ComponentModel;
using Xamarin.Forms;
using BrivaVan.Models.Forms.UI;


namespace BrivaVan.ViewModels
{
    public class SectionItemViewModel : INotifyPropertyChanged
    {
        string _expandCollapseIcon = "icon-arrow-down2";
        public string ExpandCollapseIcon
        {
            get { return _expandCollapseIcon; }
            set
            {
                _expandCollapseIcon = value;
                // Only this property raises PropertyChanged, so assigning Section or Selected does
                // not update any bound view.
                OnPropertyChanged("ExpandCollapseIcon");
            }
        }
        public BrivaVan.Models.Forms.UI.FormSectionItem Section { get; set; }
        public bool Selected { get; set; }


        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call skips raising the event when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        
    }
}
