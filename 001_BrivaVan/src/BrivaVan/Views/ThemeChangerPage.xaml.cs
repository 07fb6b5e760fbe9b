/*
 * Code-behind for a Xamarin.Forms content page whose content is defined entirely by its XAML
 * markup, loaded at construction.
 */
using BrivaVan.CustomControls;
using BrivaVan.Models.Sync;
using BrivaVan.Services;
using BrivaVan.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivaVan.Views
{
    public partial class ThemeChangerPage : ContentPage
    {
        public ThemeChangerPage()
        {
            InitializeComponent();
        }
    }
}
