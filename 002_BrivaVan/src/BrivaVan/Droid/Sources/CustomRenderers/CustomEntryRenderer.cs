/*
 * Gives every CustomEntry on Android a borderless native field with a tap-to-clear icon. On first
 * attachment the renderer hides the background underline, sets padding and installs an
 * OnDrawableTouchListener. Unless IsClearNotAvailable is set, a focus handler also puts the
 * ClearText drawable in the end slot only while the field has focus, and that is the drawable the
 * touch listener checks for.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using BrivaVan.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using EntryRenderer = Xamarin.Forms.Platform.Android.EntryRenderer;

[assembly: ExportRenderer(typeof(CustomEntry), typeof(BrivaVan.Droid.Sources.CustomRenderers.CustomEntryRenderer))]
namespace BrivaVan.Droid.Sources.CustomRenderers
{
    public class CustomEntryRenderer : EntryRenderer
    {
        public CustomEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // Setup runs only when an element is attached fresh. When OldElement is set, this
            // returns early, so the listener and focus handler are not added to the same Control
            // again.
            if (Control == null || Element == null || e.OldElement != null)
                return;


            CustomEntry entry = (CustomEntry)e.NewElement;


            //REMOVE BORDER ON FOCUS
            var color = Xamarin.Forms.Color.FromHex("00000000").ToAndroid();
            // Hex 00000000 has alpha zero, so SrcAtop paints transparent over whatever the
            // background drawable draws, in every state.
            Control.Background.SetColorFilter(color, PorterDuff.Mode.SrcAtop);


            Control.SetPadding(8, 0, 3, 15);
            // Gap in pixels between the text and the clear icon shown at the end.
            Control.CompoundDrawablePadding = 50;
            Control.SetOnTouchListener(new OnDrawableTouchListener());

            if (!entry.IsClearNotAvailable)
            {
                Control.FocusChange += FocusChanged;
            }



        }

        private void FocusChanged(object sender, FocusChangeEventArgs focusChangeEventArgs)
        {
            // The sender is the native EditText. Gaining focus puts ClearText in slot 2 (end);
            // losing focus empties every slot, so a tap at the end no longer clears the text.
            if(((EditText)sender).IsFocused)
            {
                Control.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.ClearText, 0);
            }
            else
            {
                Control.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, 0, 0);
            }
        }
    }
}
