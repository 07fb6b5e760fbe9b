using System;
using Plugin.Messaging;

namespace BrivaVan.Host
{
    /// <summary>
    /// The phone's mail app (CrossMessaging.Current): it prints the mail it is handed, as the
    /// compose screen would show it.
    /// </summary>
    public sealed class HostMessaging : IMessaging, IEmailTask
    {
        public IEmailTask EmailMessenger => this;

        public bool CanSendEmail => true;

        public void SendEmail(IEmailMessage email)
        {
            Console.WriteLine($"[mail] to {string.Join(", ", email.To)} | {email.Subject} | {email.Message}");
        }
    }
}
