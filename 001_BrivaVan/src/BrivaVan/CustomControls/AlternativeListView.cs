/*
 * Makes a list view that colors rows by alternating between two hex color strings, with its style
 * taken from the "AlternativeListViewStyle" resource. Both colors are bindable properties with the
 * same default hex value. The control repaints each cell as it is set up.
 */
using Xamarin.Forms;

namespace BrivaVan.CustomControls
{
    public class AlternativeListView : ListView
    {
        public static readonly BindableProperty UnevenColorProperty = BindableProperty.CreateAttached(
            "UnevenColor", typeof(string), typeof(AlternativeListView), "#FF0000");

        public static readonly BindableProperty EvenColorProperty = BindableProperty.CreateAttached(
            "EvenColor", typeof(string), typeof(AlternativeListView), "#FF0000");


        public AlternativeListView()
        {
            SetDynamicResource(StyleProperty, "AlternativeListViewStyle");
        }

        public string UnevenColor
        {
            get { return (string)GetValue(UnevenColorProperty); }
            set { SetValue(UnevenColorProperty, value); }
        }

        public string EvenColor
        {
            get { return (string)GetValue(EvenColorProperty); }
            set { SetValue(EvenColorProperty, value); }
        }

        protected override void SetupContent(Cell content, int index)
        {
            base.SetupContent(content, index);

            // Rows are counted from zero, so the first row gets EvenColor. For example, index 0
            // takes EvenColor, index 1 takes UnevenColor and index 2 takes EvenColor again. The
            // cast means each cell must be a ViewCell.
            if (index % 2 == 0)
            {
                ((ViewCell)content).View.BackgroundColor = Color.FromHex(EvenColor);
            }
            else
            {
                ((ViewCell)content).View.BackgroundColor = Color.FromHex(UnevenColor);
            }
        }
    }

}
