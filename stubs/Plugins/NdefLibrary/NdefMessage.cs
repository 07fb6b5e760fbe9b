// Stand-in for NdefLibrary (NdefMessage).
using System.Collections.Generic;

namespace NdefLibrary.Ndef
{
    /// <summary>
    /// The records read from or written to an NFC tag.
    /// </summary>
    public class NdefMessage : List<NdefRecord>
    {
    }
}
