/*
 * Builds the page from its XAML markup through InitializeComponent and adds no logic of its own.
 */
using Xamarin.Forms;

namespace BrivaVan.Views
{
    public partial class IncidentHistoryPage : ContentPage
    {
        public IncidentHistoryPage()
        {
            InitializeComponent();
        }
    }
}
