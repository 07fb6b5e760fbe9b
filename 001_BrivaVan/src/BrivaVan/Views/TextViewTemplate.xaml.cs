using BrivaVan.Models.Forms.UI;
using Xamarin.Forms;

namespace BrivaVan.Views
{
    public partial class TextViewTemplate : ContentView
    {
        public TextViewTemplate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Needs a QuestionItem binding context once parented, and stores the text editor on it.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            ((QuestionItem)BindingContext).Element = TextEntry;
        }
    }
}
