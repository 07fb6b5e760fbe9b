/*
 * NFC contract: availability and enabled flags, a settable write mode, tag writing that returns an
 * int, NDEF message reading, and four events, three carrying an NfcTag and CancelTag carrying
 * none.
 */
using System;
using System.Collections.ObjectModel;
using NdefLibrary.Ndef;
using BrivaVan.Models;

namespace BrivaVan.Interfaces
{
    public interface INfcScannerService
    {
        bool IsAvailable { get; }
        bool IsEnable { get; }
        bool IsWrite { get; set; }
        int WriteTag(NdefMessage message);
        event EventHandler CancelTag;
        event EventHandler<NfcTag> NewTag;
        event EventHandler<NfcTag> TagConnected;
        event EventHandler<NfcTag> CloseWriteTag;
        ObservableCollection<string> ReadNdefMessage(NdefMessage message);
        void ScaniOS();
    }
}
