/*
 * Calls Render on each CustomScrollView once it is attached, after base setup has created the
 * native view; other scroll views keep base behavior.
 */
using Android.Content;
using BrivaVan.CustomControls;
using Xamarin.Forms.Platform.Android;

namespace LocationManagerApp.Droid.Sources.CustomRenderers
{
    public class CustomScrollViewRenderer : ScrollViewRenderer
    {
        public CustomScrollViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(VisualElementChangedEventArgs e)
        {
            base.OnElementChanged(e);

            if (e.NewElement is CustomScrollView autoScrollView)
            {
                autoScrollView.Render();
            }
        }
    }
}
