/*
 * Xamarin.Forms page whose content comes entirely from its own XAML markup.
 */
using BrivaVan.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivaVan.Views
{
    public partial class TourLocationPageV184 : ContentPage
    {
        public TourLocationPageV184()
        {
            InitializeComponent();
        }
    }
}
