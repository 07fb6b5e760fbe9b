// Stand-in for Xam.Plugins.Messaging (IEmailTask).
namespace Plugin.Messaging
{
    /// <summary>
    /// The device's mail app.
    /// </summary>
    public interface IEmailTask
    {
        bool CanSendEmail { get; }

        void SendEmail(IEmailMessage email);
    }
}
