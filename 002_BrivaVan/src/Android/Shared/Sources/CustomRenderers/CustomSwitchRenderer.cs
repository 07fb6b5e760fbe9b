/*
 * Colors CustomSwitch elements with the element's SwitchOnColor and mirrors the native checked
 * state into the element's IsToggled. On attach it tints the track, applies the current state once
 * and then follows every CheckedChange; on draws thumb and track fully opaque, off keeps the same
 * tint but fades them.
 */
using Android.Content;
using Android.Graphics;
using BrivaVan.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Android.Shared.Sources.CustomRenderers
{
    public class CustomSwitchRenderer : SwitchRenderer
    {
        /// <summary>
        /// Element from the latest attach; OnCheckedChange writes IsToggled to it.
        /// </summary>
        CustomSwitch customSwitchElement;

        public CustomSwitchRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Switch> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                customSwitchElement = (CustomSwitch)e.NewElement;
                Control.TrackDrawable.SetColorFilter(customSwitchElement.SwitchOnColor.ToAndroid(), PorterDuff.Mode.SrcAtop);

                // Called directly so the first render reflects the initial Checked value; the
                // handler never reads its null arguments.
                OnCheckedChange(null,null);
                Control.CheckedChange += OnCheckedChange;
            }
        }

        void OnCheckedChange(object sender, Android.Widget.CompoundButton.CheckedChangeEventArgs e)
        {
            if (Control.Checked)
            {
                customSwitchElement.IsToggled = true;
                Control.ThumbDrawable.SetColorFilter(customSwitchElement.SwitchOnColor.ToAndroid(), PorterDuff.Mode.SrcAtop);
                Control.ThumbDrawable.SetAlpha(255);
                Control.TrackDrawable.SetAlpha(255);
            }
            else
            {
                customSwitchElement.IsToggled = false;
                Control.ThumbDrawable.SetColorFilter(customSwitchElement.SwitchOnColor.ToAndroid(), PorterDuff.Mode.SrcAtop);
                // Alpha runs 0 to 255, so off shows the thumb at about 59% and the track at about
                // 67%.
                Control.ThumbDrawable.SetAlpha(150);
                Control.TrackDrawable.SetAlpha(170);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Unhooks the handler before base disposal so native checked events stop reaching this
            // renderer.
            Control.CheckedChange -= OnCheckedChange;
            base.Dispose(disposing);
        }
    }
}
