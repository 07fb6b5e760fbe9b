// Stand-in for Xam.Plugins.Messaging (IEmailMessage).
using System.Collections.Generic;

namespace Plugin.Messaging
{
    /// <summary>
    /// An email ready to hand to the mail app.
    /// </summary>
    public interface IEmailMessage
    {
        List<string> To { get; }

        string Subject { get; }

        string Message { get; }
    }
}
