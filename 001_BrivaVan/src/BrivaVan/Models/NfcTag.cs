/*
 * Mutable field bag for a scanned NFC tag: its NDEF message, tech list, capability flags, id
 * bytes, maximum size, scanned code, a flag for reading from the serial id, and an error code.
 */
using System.Collections;
using NdefLibrary.Ndef;

namespace BrivaVan.Models
{
    public class NfcTag
    {
        public NdefMessage NdefMessage;
        public IList TechList;
        public bool IsNdefSupported;
        public bool IsWriteable;
        public bool IsConnected;
        public byte[] Id;
        public int MaxSize;
        public string scannedCode;
        public bool IsReadFromSerialId;
        public int errorCode;
    }
}
