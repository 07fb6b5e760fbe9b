using BrivaVan.Models.Forms.UI;
using Xamarin.Forms;

namespace BrivaVan.Views
{
    public partial class TemplateViewTemplate : ContentView
    {
        public TemplateViewTemplate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Needs a QuestionItem binding context once parented, and stores the drawing canvas on it.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            ((QuestionItem)BindingContext).TemplateCanvas = TemplateCanvas;
        }
    }
}
