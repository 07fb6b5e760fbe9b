// Stand-in for Microsoft.AppCenter.Crashes (ErrorAttachmentLog).
namespace Microsoft.AppCenter.Crashes
{
    public class ErrorAttachmentLog
    {
    }
}
