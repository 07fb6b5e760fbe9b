/*
 * Plain data holder for a check-call display: a due value and its text, whether the button is
 * enabled, its colours, two done flags and the related CallList.
 */
using BrivaVan.Interfaces;
using BrivaVan.Models.WebService;
using BrivaVan.Settings;
using BrivaVan.Utilities;
using Xamarin.Forms.Internals;

namespace BrivaVan.Models
{
    public class CheckCallUiInfo
    {
        public long Due { get; set; }
        public string DueText { get; set; }
        public bool EnableCheckCallButton { get; set; }
        public string CheckCallButtonColor { get; set; }
        public string CheckCallButtonTextColor { get; set; }
        public bool CheckCallDone { get; set; }
        public bool CheckCallDoneModified { get; set; }

        public CallList CallList { get; set; }
    }
}
