/*
 * Photo editing page that gives its Skia canvas to the view model each time it appears. It also
 * sets the view model's isScreenRotated flag whenever a layout pass finds the orientation differs
 * from the one last seen.
 */
using BrivaVan.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivaVan.Views
{
	public partial class EditPhotoPage : ContentPage
	{
        /// <summary>
        /// Static, so every instance of the page shares the last orientation seen, and it outlives
        /// any single page. It starts as false, meaning portrait.
        /// </summary>
        static bool isLandscape;

        public EditPhotoPage()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((EditPhotoPageViewModel)BindingContext).CanvasView = skiaCanvas;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Sizes below 1 in either dimension are ignored and never change the stored
            // orientation.
            if (width < 1 || height < 1)
                return;

            // A square size counts as portrait. For example, 400x400 gives false.
            bool isCurrentScreenLandscape = height < width;

            if (isCurrentScreenLandscape != isLandscape)
            {
                ((EditPhotoPageViewModel)BindingContext).isScreenRotated = true;
                isLandscape = isCurrentScreenLandscape;
            }
        }
    }
}
