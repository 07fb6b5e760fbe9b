/*
 * Xamarin.Forms page whose content comes wholly from its own XAML markup.
 */
using BrivaVan.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivaVan.Views
{
    public partial class ToursListPageV184 : ContentPage
    {
        public ToursListPageV184()
        {
            InitializeComponent();
        }
    }
}
