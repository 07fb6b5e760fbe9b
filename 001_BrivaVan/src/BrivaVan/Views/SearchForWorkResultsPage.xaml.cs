using BrivaVan.Models.SearchForWork;
using BrivaVan.ViewModels;
using Xamarin.Forms;

namespace BrivaVan.Views
{
    public partial class SearchForWorkResultsPage : ContentPage
    {
        public SearchForWorkResultsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A tapped work item opens its request page through the view model.
        /// </summary>
        private void OnWorkSummaryTapped(object sender, ItemTappedEventArgs e)
        {
            ((SearchForWorkResultsPageViewModel)BindingContext).NavigateToRequestForWorkPage((WorkSummary)e.Item);
        }
    }
}
