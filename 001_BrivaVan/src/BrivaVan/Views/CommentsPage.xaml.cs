/*
 * Page that loads its XAML layout and puts keyboard focus on its editor every time it appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivaVan.Views
{
	public partial class CommentsPage : ContentPage
	{
		public CommentsPage()
		{
			InitializeComponent();
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
            CustomEditor.Focus();
        }
    }
}
