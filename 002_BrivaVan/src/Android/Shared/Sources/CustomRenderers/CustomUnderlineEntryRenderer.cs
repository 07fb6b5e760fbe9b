/*
 * Tints the native background of CustomUnderlineEntry elements with the element's hex underline
 * color, applied with SrcAtop so the drawable keeps its shape and only its color changes.
 */
using Android.Content;
using Android.Graphics;
using BrivaVan.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Android.Shared.Sources.CustomRenderers
{
    class CustomUnderlineEntryRenderer : EntryRenderer
    {
        public CustomUnderlineEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null && Element != null)
            {
                // Tinting happens only on first attach; the cast throws for entries that are not
                // CustomUnderlineEntry.
                if (e.OldElement == null)
                {
                    var tmpElement = (CustomUnderlineEntry)e.NewElement;

                    // set underline color
                    var color = Xamarin.Forms.Color.FromHex(tmpElement.GetUnderlineColor()).ToAndroid();
                    Control.Background.SetColorFilter(color, PorterDuff.Mode.SrcAtop);
                }
            }
        }
    }
}
