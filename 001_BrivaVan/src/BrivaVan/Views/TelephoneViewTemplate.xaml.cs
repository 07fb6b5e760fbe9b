using BrivaVan.Models.Forms.UI;
using Xamarin.Forms;

namespace BrivaVan.Views
{
    public partial class TelephoneViewTemplate : ContentView
    {
        public TelephoneViewTemplate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Needs a QuestionItem binding context once parented, and stores the telephone entry on it.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            ((QuestionItem)BindingContext).Element = TelephoneEntry;
        }
    }
}
