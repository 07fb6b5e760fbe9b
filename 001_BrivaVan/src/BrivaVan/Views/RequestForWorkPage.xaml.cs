using Xamarin.Forms;

namespace BrivaVan.Views
{
    public partial class RequestForWorkPage : ContentPage
    {
        /// <summary>
        /// Builds the page from its XAML markup through InitializeComponent and adds no logic of
        /// its own.
        /// </summary>
        public RequestForWorkPage()
        {
            InitializeComponent();
        }
    }
}
