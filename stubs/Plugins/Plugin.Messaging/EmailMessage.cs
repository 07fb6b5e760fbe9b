// Stand-in for Xam.Plugins.Messaging (EmailMessage).
using System.Collections.Generic;

namespace Plugin.Messaging
{
    /// <summary>
    /// An email built by <see cref="EmailMessageBuilder"/>.
    /// </summary>
    public class EmailMessage : IEmailMessage
    {
        public List<string> To { get; } = new List<string>();

        public string Subject { get; set; }

        public string Message { get; set; }
    }
}
