/*
 * Replaces the native background of each Editor with a rounded GradientDrawable outlined in light
 * gray, two units wide with corner radius 4.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using EditorRenderer = Xamarin.Forms.Platform.Android.EditorRenderer;

namespace Android.Shared.Sources.CustomRenderers
{
    public class CustomEditorRenderer : EditorRenderer
    {
        public CustomEditorRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            // Exits on re-attach (an old element is present), so the drawable is built only once,
            // when the renderer first gets an element.
            if (Control == null || Element == null || e.OldElement != null)
                return;

            var gd = new GradientDrawable();
            gd.SetColor(Android.Resource.Color.Transparent);
            gd.SetCornerRadius(4);
            gd.SetStroke(2, Android.Graphics.Color.LightGray);

            Control.SetBackground(gd);

        }
    }
}
