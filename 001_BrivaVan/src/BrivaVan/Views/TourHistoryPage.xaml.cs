/*
 * Xamarin.Forms page whose content comes entirely from its XAML markup.
 */
using BrivaVan.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivaVan.Views
{
    public partial class TourHistoryPage : ContentPage
    {
        public TourHistoryPage()
        {
            InitializeComponent();
        }
    }
}
