/*
 * Xamarin.Forms page whose content is defined entirely by its XAML markup.
 */
using BrivaVan.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivaVan.Views
{
    public partial class ToursListPage : ContentPage
    {
        public ToursListPage()
        {
            InitializeComponent();
        }
    }
}
