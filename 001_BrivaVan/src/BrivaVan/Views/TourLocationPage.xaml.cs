/*
 * Xamarin.Forms page whose content is defined wholly in its XAML markup.
 */
using BrivaVan.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivaVan.Views
{
    public partial class TourLocationPage : ContentPage
    {
        public TourLocationPage()
        {
            InitializeComponent();
        }
    }
}
