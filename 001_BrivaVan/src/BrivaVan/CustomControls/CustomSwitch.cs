/*
 * Adds three bindable colours (on, off and thumb) to a Xamarin.Forms Switch, each defaulting to
 * Color.Default, and attaches the control's style by resource key when it is built.
 */
using Xamarin.Forms;

namespace BrivaVan.CustomControls
{
    /// <summary>
    /// Switch whose track and thumb colours the renderers take from these properties.
    /// </summary>
    public class CustomSwitch : Switch
    {
        /// <summary>
        /// Color.Default as the default value marks a colour that was never set, so a reader of
        /// these properties can tell an unset colour from a chosen one.
        /// </summary>
        public static readonly BindableProperty SwitchOnColorProperty = BindableProperty.Create(
            nameof(SwitchOnColor), typeof(Color), typeof(CustomSwitch), Color.Default);

        public static readonly BindableProperty SwitchOffColorProperty = BindableProperty.Create(
            nameof(SwitchOffColor), typeof(Color), typeof(CustomSwitch), Color.Default);

        public static readonly BindableProperty SwitchThumbColorProperty = BindableProperty.Create(
            nameof(SwitchThumbColor), typeof(Color), typeof(CustomSwitch), Color.Default);

        public Color SwitchOnColor
        {
            get { return (Color)GetValue(SwitchOnColorProperty); }
            set { SetValue(SwitchOnColorProperty, value); }
        }

        public Color SwitchOffColor
        {
            get { return (Color)GetValue(SwitchOffColorProperty); }
            set { SetValue(SwitchOffColorProperty, value); }
        }

        public Color SwitchThumbColor
        {
            get { return (Color)GetValue(SwitchThumbColorProperty); }
            set { SetValue(SwitchThumbColorProperty, value); }
        }

        public CustomSwitch()
        {
            // A dynamic resource rather than a fixed Style: the switch follows later changes to
            // the CustomSwitchLayoutStyle resource, and a missing key leaves the control's default
            // style.
            SetDynamicResource(StyleProperty, "CustomSwitchLayoutStyle");
        }
    }
}
