using System.Linq;
using BrivaVan.Models.SearchForWork;
using BrivaVan.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivaVan.Views
{
    /// <summary>
    /// Compiled, so the item template's bindings are typed: its converters see only work items.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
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

        /// <summary>
        /// Scrolling down to the last item fetches the next page of work.
        /// </summary>
        private void OnWorkSummaryAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var viewModel = (SearchForWorkResultsPageViewModel)BindingContext;
            if (e.Item == viewModel.WorkSummaries.LastOrDefault())
            {
                viewModel.RetrieveMoreItems();
            }
        }
    }
}
