// Stand-in for Xam.Plugins.Messaging (the default email task).
using System;

namespace Plugin.Messaging
{
    /// <summary>
    /// No mail app: nothing can be sent.
    /// </summary>
    public class NoEmailTask : IEmailTask
    {
        public bool CanSendEmail => false;

        public void SendEmail(IEmailMessage email)
        {
            throw new InvalidOperationException("This device has no mail app.");
        }
    }
}
