/*
 * Scans a barcode and returns its text to the page below: arriving hides the loading indicator,
 * and the first scan result stops scanning, pops this page and sends the text through
 * MessagingCenter under "tagCode".
 */
using ZXing.Net.Mobile.Forms;
using Prism.Navigation;
using BrivaVan.Interfaces;
using Xamarin.Forms;

namespace BrivaVan
{
    public class ScannerPage : ZXingScannerPage, INavigationAware
    {
        private readonly IAlertService _alertService;
        private readonly IActivityIndicatorService _activityIndicatorService;

        public ScannerPage(IAlertService alertService, IActivityIndicatorService activityIndicatorService)
        {
            _alertService = alertService;
            _activityIndicatorService = activityIndicatorService;
            OnScanResult += GetScanResult;
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Hidden here because the loading indicator is shown before navigating to this page
            // and must be cleared once it appears.
            _activityIndicatorService.ShowLoading(false);
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {

        }

        void GetScanResult(ZXing.Result result)
        {
            IsScanning = false;
            Device.BeginInvokeOnMainThread(() =>
            {
                Navigation.PopAsync();
                MessagingCenter.Send(result.Text, "tagCode");
            });
            // Detaching after the first result means later results on this page instance never pop
            // again or send another message.
            OnScanResult -= GetScanResult;
        }
    }
}
