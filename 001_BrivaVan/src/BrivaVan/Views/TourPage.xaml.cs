/*
 * Xamarin.Forms page built from XAML that keeps the selected tour location visible in its names
 * list.
 */
using System;
using BrivaVan.Models.Sync;
using BrivaVan.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivaVan.Views
{
    public partial class TourPage : ContentPage
    {
        public TourPage()
        {
            InitializeComponent();
        }

        private void TourLocationNamesList_OnItemSelected(System.Object sender, SelectedItemChangedEventArgs e)
        {
            // The selected item must be a TourLocation for this cast to succeed; MakeVisible
            // scrolls only if needed, and animated:false jumps without a transition.
            TourLocationsNamesList.ScrollTo((TourLocation)e.SelectedItem, position:ScrollToPosition.MakeVisible, animated:false);
        }
    }
}
