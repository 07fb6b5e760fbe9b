/*
 * Styles pickers that are CustomPicker elements: on attach it loads the element's font from the
 * app assets, tints the native background with the element's hex underline color and sets
 * horizontal padding.
 */
using Android.Content;
using Android.Graphics;
using BrivaVan.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Android.Shared.Sources.CustomRenderers
{
    class CustomPickerRenderer : PickerRenderer
    {
        public CustomPickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // The cast throws for pickers that are not CustomPicker; it gives null only when
                // the new element is null.
                var picker = (CustomPicker)e.NewElement;

                if (picker != null)
                {
                    // Only the text before the first '#' is used as the asset path, e.g.
                    // "font.ttf#Family" becomes "font.ttf".
                    var font_name = picker.GetFontName().Split('#')[0];
                    var typeface = Typeface.CreateFromAsset(Context.Assets, font_name);
                    Control.Typeface = typeface;

                    var color = Xamarin.Forms.Color.FromHex(picker.GetUnderlineColor()).ToAndroid();
                    Control.Background.SetColorFilter(color, PorterDuff.Mode.SrcAtop);

                    Control.SetPadding(8, 0, 10, 0);
                }
            }

        }
    }
}
