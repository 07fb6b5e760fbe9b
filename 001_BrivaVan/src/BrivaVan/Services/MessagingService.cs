using Plugin.Messaging;
using System;
using BrivaVan.Interfaces;
using Xamarin.Forms;

namespace BrivaVan.Services
{
    /// <summary>
    /// Opens the platform email and dialler apps through Plugin.Messaging and Xamarin.Forms.
    /// </summary>
    public class MessagingService : IMessagingService
    {
        public void SendEmail(string emailAddress, string subject, string body)
        {
            var messenger = CrossMessaging.Current.EmailMessenger;
            // Nothing is sent, and no error is raised, when the device cannot send attachments.
            if (messenger.CanSendEmailAttachments)
            {
                // The recipient, subject and body here are fixed. The log file is always file1.txt
                // under local storage, and the method parameters are not used.
                var email = new EmailMessageBuilder()
                .To("developer@mail.example")
                .Subject("log file")
                .Body("Please find attached log file!")
                .WithAttachment($"{PCLStorage.FileSystem.Current.LocalStorage.Path}/file1.txt", "text")
                .Build();

                messenger.SendEmail(email);
            }
        }

        public void MakeCall(string number)
        {
            // The number is placed into a tel: URI unchanged, so it must already be in a form the
            // dialler accepts.
            Device.OpenUri(new Uri($"tel:{number}"));
        }
    }
}
