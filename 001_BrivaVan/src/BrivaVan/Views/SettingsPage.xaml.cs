/*
 * Code-behind for the settings page. Both slider handlers show their value in seconds, and the GPS
 * slider snaps to multiples of five and sends the snapped whole number to the view model. When a
 * binding context exists, the back button is passed to the view model and the default back
 * handling is skipped.
 */
using Xamarin.Forms;

namespace BrivaVan.Views
{
    public partial class SettingsPage
    {
        /// <summary>
        /// The divisor for the display slider; 1 makes it plain rounding to a whole number.
        /// </summary>
        double RoundValue;
        /// <summary>
        /// The step the GPS slider snaps to, e.g. 12 becomes 12/5 = 2.4, which rounds to 2, giving
        /// 10.
        /// </summary>
        double GpsRoundValue;
        const string SECOND = "s";

        public SettingsPage()
        {
            RoundValue = 1;
            GpsRoundValue = 5;
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            if(BindingContext != null)
            {
                var x = (ViewModels.SettingsPageViewModel)BindingContext;
                x.OnBackButtonPressed();
                return true;
            }
            return base.OnBackButtonPressed();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            this.LanguagePicker.Unfocus();
        }

        private void OnSliderValueChanged(object sender, ValueChangedEventArgs args)
        {
            // Math.Round rounds halves to even by default, so 2.5 becomes 2.
            double x = System.Math.Round(args.NewValue / RoundValue);
            SliderDisplayLabel.Text = x.ToString() + SECOND;
        }

        private void OnGpsCaptureChanged(object sender, ValueChangedEventArgs args)
        {
            double x = System.Math.Round(args.NewValue / GpsRoundValue);
            // Setting Value raises this handler again with the snapped value, which already rounds
            // to itself, so the second pass changes nothing.
            GpsSlider.Value = x * GpsRoundValue;
            GpsCaptureInterval.Text = GpsSlider.Value.ToString() + SECOND;

            var vm = (ViewModels.SettingsPageViewModel)BindingContext;
            vm.GpsTimerValue = System.Convert.ToInt32(GpsSlider.Value);
        }
    }
}
