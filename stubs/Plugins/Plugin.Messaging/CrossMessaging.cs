// Stand-in for Xam.Plugins.Messaging (CrossMessaging.Current).
namespace Plugin.Messaging
{
    /// <summary>
    /// Holds the messaging service in use; a platform may set its own.
    /// </summary>
    public static class CrossMessaging
    {
        public static IMessaging Current { get; set; } = new MessagingImplementation();
    }
}
