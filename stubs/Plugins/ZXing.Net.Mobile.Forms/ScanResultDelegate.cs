// Stand-in for ZXing.Net.Mobile.Forms (ScanResultDelegate).
namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(ZXing.Result result);
}
