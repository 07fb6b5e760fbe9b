/*
 * Decimal question view that, once attached to a parent, gives its DecimalEntry control to the
 * bound QuestionItem as Element.
 */
using BrivaVan.Models.Forms.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivaVan.Views
{
	public partial class Dec2ViewTemplate : ContentView
	{
        public Dec2ViewTemplate()
        {
            InitializeComponent();
            
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Assumes BindingContext is already a QuestionItem when the parent is set; the cast
            // fails otherwise.
            var questionItem = (QuestionItem)BindingContext;

            questionItem.Element = DecimalEntry;

            var showSwipeFrame = questionItem.RootViewModel.ShowSwipeToolTip;

        }
    }
}
