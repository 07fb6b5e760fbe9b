using Prism.Mvvm;

namespace BrivaVan.Models.Forms.UI
{
    /// <summary>
    /// One choice of a selection-list question, with its checkbox state.
    /// </summary>
    public class ListItem : BindableBase
    {
        private bool _isSelected;
        private string _checkboxIcon;

        public string Name { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        /// <summary>
        /// The icon font glyph name of the checkbox.
        /// </summary>
        public string CheckboxIcon
        {
            get { return _checkboxIcon; }
            set { SetProperty(ref _checkboxIcon, value); }
        }
    }
}
