using Prism.Mvvm;

namespace BrivaVan.Models.Forms.UI
{
    /// <summary>
    /// One star of a rating question; stars up to the rating given are opaque.
    /// </summary>
    public class RatingItem : BindableBase
    {
        private bool _isVisible;
        private double _ratingOpacity;

        public bool IsVisible
        {
            get { return _isVisible; }
            set { SetProperty(ref _isVisible, value); }
        }

        public double RatingOpacity
        {
            get { return _ratingOpacity; }
            set { SetProperty(ref _ratingOpacity, value); }
        }
    }
}
