using System;
using System.IO;
using Plugin.Messaging;

namespace BrivaVan.Host
{
    /// <summary>
    /// The phone's mail app (CrossMessaging.Current): it takes attachments and prints the mail it
    /// is handed, each attachment with its size, as the compose screen would show it.
    /// </summary>
    public sealed class HostMessaging : IMessaging, IEmailTask
    {
        public IEmailTask EmailMessenger => this;

        public bool CanSendEmailAttachments => true;

        public void SendEmail(IEmailMessage email)
        {
            Console.WriteLine($"[mail] to {string.Join(", ", email.To)} | {email.Subject} | {email.Message}");
            foreach (var attachment in email.Attachments)
            {
                var file = new FileInfo(attachment.FilePath);
                Console.WriteLine($"[mail] attached {attachment.FilePath} ({attachment.ContentType}, {(file.Exists ? file.Length + " bytes" : "no such file")})");
            }
        }
    }
}
