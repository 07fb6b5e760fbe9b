/*
 * Postcode question view that, once attached to a parent, gives its PostCodeEntry control to the
 * bound QuestionItem as Element.
 */
using BrivaVan.Models.Forms.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivaVan.Views
{
	public partial class PostcodeViewTemplate : ContentView
	{
        public PostcodeViewTemplate()
        {
            InitializeComponent();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Assumes BindingContext is already a QuestionItem when the parent is set; the cast
            // fails otherwise.
            var questionItem = (QuestionItem)BindingContext;

            questionItem.Element = PostCodeEntry;

            var showSwipeFrame = questionItem.RootViewModel.ShowSwipeToolTip;

        }
    }
}
