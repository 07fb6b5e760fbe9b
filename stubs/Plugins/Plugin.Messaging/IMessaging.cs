// Stand-in for Xam.Plugins.Messaging (IMessaging).
namespace Plugin.Messaging
{
    public interface IMessaging
    {
        IEmailTask EmailMessenger { get; }
    }
}
