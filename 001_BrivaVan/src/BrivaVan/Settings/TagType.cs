/*
 * NFC and QR alias Nfc and Qr, so a switch cannot list both spellings as separate cases.
 */
namespace BrivaVan.Settings
{
    public enum TagType
    {
        Nfc = 1,
        Qr = 2,
        NFC = Nfc,
        QR = Qr
    }
}
