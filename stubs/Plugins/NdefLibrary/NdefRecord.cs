// Stand-in for NdefLibrary (NdefRecord).
namespace NdefLibrary.Ndef
{
    /// <summary>
    /// One record of an NDEF message: its type and its payload bytes.
    /// </summary>
    public class NdefRecord
    {
        public byte[] Type { get; set; }

        public byte[] Payload { get; set; }
    }
}
