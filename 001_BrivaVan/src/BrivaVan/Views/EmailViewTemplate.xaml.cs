/*
 * Email question view that, once attached to a parent, gives its EmailEntry control to the bound
 * QuestionItem as Element.
 */
using BrivaVan.Models.Forms.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivaVan.Views
{
	public partial class EmailViewTemplate : ContentView
	{
		public EmailViewTemplate()
		{
			InitializeComponent();
		}

		protected override void OnParentSet()
		{
			base.OnParentSet();

			// Assumes BindingContext is already a QuestionItem when the parent is set.
			var questionItem = (QuestionItem)BindingContext;

			questionItem.Element = EmailEntry;

			var showSwipeFrame = questionItem.RootViewModel.ShowSwipeToolTip;

		}
	}
}
