using BrivaVan.ViewModels;
using Xamarin.Forms;

namespace BrivaVan.Views
{
    public partial class FormPage : ContentPage
    {
        public FormPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hands the question list to the view model, which scrolls it to the selected question.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((FormPageViewModel)BindingContext).FormListView = FormListView;
        }
    }
}
