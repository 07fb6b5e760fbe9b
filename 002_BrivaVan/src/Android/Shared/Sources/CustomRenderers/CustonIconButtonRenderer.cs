/*
 * On first attach, makes each button from this AppCompat renderer non-clickable at the native
 * level, takes its text size from the element's FontSize and pads it 15 on every side.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;

namespace Android.Shared.Sources.CustomRenderers
{
    public class CustonIconButtonRenderer : ButtonRenderer
    {
        public CustonIconButtonRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement == null)
            {
                this.Control.Clickable = false;
                this.Control.TextSize = (float)e.NewElement.FontSize;
                this.Control.SetPadding(15, 15, 15, 15);
            }
        }
    }
}
