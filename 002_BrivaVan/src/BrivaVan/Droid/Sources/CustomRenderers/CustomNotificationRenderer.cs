/*
 * Builds the Android view for a toast notification from the toast_custom layout, coloured from the
 * app's theme configuration. Render resolves the translator and configuration manager from the
 * App's container and fills in the title and description. It enlarges both texts when the
 * description matches the translated "CheckCallDue" text. For Custom toasts it also clears the
 * type image and paints the background in the main theme colour.
 */
using Android.Widget;
using Plugin.Toasts;
using BrivaVan.Interfaces;
using Xamarin.Forms;
using Color = Android.Graphics.Color;

namespace BrivaVan.Droid.Sources.CustomRenderers
{
    public class CustomNotificationRenderer : IToastLayoutCustomRenderer
    {
        /// <summary>
        /// Fallbacks used when the configured main and main-contrast colours are empty; a non-empty
        /// configured value must be a colour string that Color.ParseColor accepts, or parsing
        /// throws.
        /// </summary>
        private const string INFO_COLOR = "#2A7099";
        private const string WHITE_COLOR = "#FFFFFF";

        private const int DESCRIPTION_SIZE = 15;
        private const int TITLE_SIZE = 20;

        public Android.Views.View Render(Android.App.Activity activity, ToastNotificationType type, string title, string description, object context)
        {
            var containerProvider = ((App)Application.Current).Container;
            var translator = (ITranslator)containerProvider.Resolve(typeof(ITranslator));
            var configurationManager = (IConfigurationManager)containerProvider.Resolve(typeof(IConfigurationManager));
            
            // Exact string match against the translated text, so a description that differs in any
            // character keeps the layout's default text sizes.
            var isCheckCallToast = translator.GetValue("CheckCallDue").Equals(description) ? 1 : 0;

            var toastColour = string.IsNullOrEmpty(configurationManager.Config.ThemeColours.Main)
                ? Color.ParseColor(INFO_COLOR)
                : Color.ParseColor(configurationManager.Config.ThemeColours.Main);

            var toastContrastColour = string.IsNullOrEmpty(configurationManager.Config.ThemeColours.MainContrast)
                ? Color.ParseColor(WHITE_COLOR)
                : Color.ParseColor(configurationManager.Config.ThemeColours.MainContrast);
            
            // Inflated with no parent, so the returned view is handed to the toast plugin
            // unattached.
            var view = activity.LayoutInflater.Inflate(Resource.Layout.toast_custom, null);

            var toastTitleView = view.FindViewById<TextView>(Resource.Id.toastTitle);
            var toastDescriptionView = view.FindViewById<TextView>(Resource.Id.toastDescription);
            var typeImageView = view.FindViewById<ImageView>(Resource.Id.toastTypeImage);

            toastTitleView.Text = title;
            toastTitleView.SetTextColor(toastContrastColour);
            toastDescriptionView.Text = description;
            toastDescriptionView.SetTextColor(toastContrastColour);
            if (isCheckCallToast == 1)
            {
                toastTitleView.SetTextSize(Android.Util.ComplexUnitType.Dip, TITLE_SIZE);
                toastDescriptionView.SetTextSize(Android.Util.ComplexUnitType.Dip, DESCRIPTION_SIZE);
            }

            if (type == ToastNotificationType.Custom)
            {
                // Resource id 0 leaves the image view with no drawable, so Custom toasts show no
                // type icon.
                typeImageView.SetImageResource(0);
                view.SetBackgroundColor(toastColour);
            }

            var windowManager = Android.Runtime.Extensions.JavaCast<Android.Views.IWindowManager>(Android.App.Application.Context.GetSystemService("window"));
            var displayMetrics = new Android.Util.DisplayMetrics();
            windowManager.DefaultDisplay.GetMetrics(displayMetrics);
            
            int toastOffsetYPx = System.Convert.ToInt32(System.Math.Ceiling(0 * displayMetrics.Density));

            view.SetY(toastOffsetYPx);
            return view;
        }

    }
}
