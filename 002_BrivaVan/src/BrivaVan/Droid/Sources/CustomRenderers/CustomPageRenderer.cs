/*
 * Applies a font to the Android toolbar title of pages whose element is a CustomContentPage.
 * OnElementChanged stores the font asset path before the renderer is attached. On attach, the
 * title TextView is read by reflection from the toolbar's private mTitleTextView field and given
 * that font at size 20. Detaching clears AndroidSyncService.SyncActivity.
 */
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Widget;
using Java.Lang.Reflect;
using BrivaVan.CustomControls;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace BrivaVan.Droid.Sources.CustomRenderers
{
    internal partial class CustomPageRenderer : PageRenderer
    {
        public CustomPageRenderer(Android.Content.Context context) : base(context)
        {
        }

        private string _fontName;

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            SetNavigationTitleFont();
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
        
            // Runs on every detach of this renderer, so the static reference is cleared whichever
            // page leaves the window.
            AndroidSyncService.SyncActivity = null;
        }

        private void SetNavigationTitleFont()
        {
            var toolbar = RootView.FindViewById<Toolbar>(Resource.Id.action_bar);
            if (null != toolbar)
            {
                SetToolBarItemsFont(toolbar);

                try
                {
                    // Any failure here, such as the field not existing on the toolbar class or the
                    // font path not resolving, is swallowed and the title keeps its default font.
                    Field f = toolbar.Class.GetDeclaredField("mTitleTextView");
                    f.Accessible = true;
                    TextView mTitleTextView = (TextView)f.Get(toolbar);
                    mTitleTextView.Typeface = Typeface.CreateFromAsset(Context.Assets, _fontName);
                    // TextView.TextSize is in scaled pixels, so the title follows the user's
                    // font-size setting.
                    mTitleTextView.TextSize = 20;
                }
                catch (System.Exception)
                {
                }
            }
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Page> e)
        {
            base.OnElementChanged(e);
            
            if (Element == null || e.OldElement != null)
            {
                return;
            }

            if (e.NewElement is CustomContentPage customcontentPage)
            {
                string fontName = customcontentPage.GetFontName();
                _fontName = fontName.Split('#')[0];
            }
        }
    }
}
