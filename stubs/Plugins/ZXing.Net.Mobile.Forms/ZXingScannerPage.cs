// Stand-in for ZXing.Net.Mobile.Forms (ZXingScannerPage), reporting ZXing.Net results.
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// A page that scans barcodes while it is shown. Whatever reads the codes (a camera and a
    /// ZXing reader) hands each result to <see cref="ReportResult"/>.
    /// </summary>
    public class ZXingScannerPage : ContentPage
    {
        public event ScanResultDelegate OnScanResult;

        /// <summary>
        /// True while codes are being looked for; on when the page appears, off when it goes.
        /// </summary>
        public bool IsScanning { get; set; }

        /// <summary>
        /// Passes a decoded code to the listeners, unless scanning is off. Returns whether it was passed.
        /// </summary>
        public bool ReportResult(ZXing.Result result)
        {
            if (!IsScanning)
            {
                return false;
            }
            OnScanResult?.Invoke(result);
            return true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            IsScanning = false;
            base.OnDisappearing();
        }
    }
}
