// Stand-in for Xam.Plugins.Messaging (the default implementation).
namespace Plugin.Messaging
{
    /// <summary>
    /// A device with no mail app.
    /// </summary>
    public class MessagingImplementation : IMessaging
    {
        public IEmailTask EmailMessenger { get; } = new NoEmailTask();
    }
}
