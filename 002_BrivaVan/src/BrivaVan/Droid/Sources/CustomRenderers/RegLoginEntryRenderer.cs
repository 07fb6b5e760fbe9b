/*
 * Styles a RegLoginEntry's Android EditText: it tints the underline, sets padding and a touch
 * listener, and, unless clearing is disabled, shows a tinted cross icon at the end while the field
 * has focus. The tint chosen on first attach is stored in _underlineColor and reused by
 * FocusChanged for the icon.
 */
using Xamarin.Forms.Platform.Android;
using BrivaVan.CustomControls;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using ColorExtensions = Xamarin.Forms.Platform.Android.ColorExtensions;
using Color = Android.Graphics.Color;

namespace BrivaVan.Droid.Sources.CustomRenderers
{
    public class RegLoginEntryRenderer : EntryRenderer
    {
        public RegLoginEntryRenderer(global::Android.Content.Context context)
            : base(context)
        {
        }

        private Xamarin.Forms.Color _underlineColor;
        
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null && Element != null && e.OldElement == null)
            {
                // The cast throws InvalidCastException if this renderer is used for an Entry that
                // is not a RegLoginEntry.
                var customEntry = ((RegLoginEntry) e.NewElement);
                // SIN entries use the main contrast colour, others the underline colour; both are
                // hex strings read by Color.FromHex.
                _underlineColor = !customEntry.GetIsSinEntry() ? 
                    Xamarin.Forms.Color.FromHex(customEntry.GetUnderlineColor()) : 
                    Xamarin.Forms.Color.FromHex(customEntry.GetMainContrastColor());
                
                var androidColour = _underlineColor.ToAndroid();
                // SrcAtop paints the colour only over the background drawable's own pixels, which
                // recolours the underline without filling the field.
                Control.Background.SetColorFilter(androidColour, PorterDuff.Mode.SrcAtop);
                Control.SetPadding(8,0,3,5);
                Control.CompoundDrawablePadding = 40;
                
                Control.SetOnTouchListener(new OnDrawableTouchListener());
                if (!customEntry.IsClearNotAvailable)
                {
                    Control.FocusChange += FocusChanged;
                }
            }
        }
        
        void FocusChanged(object sender, Android.Views.View.FocusChangeEventArgs focusChangeEventArgs)
        {
            if (((EditText) sender).IsFocused)
            {
                var drawable = Android.Support.V4.Content.ContextCompat.GetDrawable(MainActivity.CurrentActivity, Resource.Drawable.cross);
                drawable.SetColorFilter(_underlineColor.ToAndroid(), PorterDuff.Mode.SrcAtop);
                Control.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, drawable, null);
            }
            else
            {
                // Zero resource ids remove all compound drawables, hiding the cross when focus
                // leaves.
                Control.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, 0, 0);
            }
        }
    }
}
