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
            // Nothing is sent, and no error is raised, when the device cannot send email.
            if (messenger.CanSendEmail)
            {
                // The recipient, subject and body are taken from the method parameters.
                var email = new EmailMessageBuilder()
                .To(emailAddress)
                .Subject(subject)
                .Body(body)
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
