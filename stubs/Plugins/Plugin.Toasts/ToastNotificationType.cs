// Stand-in for Toasts.Forms.Plugin (ToastNotificationType).
namespace Plugin.Toasts
{
    public enum ToastNotificationType
    {
        Info,
        Success,
        Warning,
        Error,
        Custom
    }
}
