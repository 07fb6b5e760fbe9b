// Stand-in for Xam.Plugins.Messaging (EmailMessageBuilder).
namespace Plugin.Messaging
{
    /// <summary>
    /// Builds an email one part at a time.
    /// </summary>
    public class EmailMessageBuilder
    {
        private readonly EmailMessage _message = new EmailMessage();

        public EmailMessageBuilder To(string to)
        {
            _message.To.Add(to);
            return this;
        }

        public EmailMessageBuilder Subject(string subject)
        {
            _message.Subject = subject;
            return this;
        }

        public EmailMessageBuilder Body(string body)
        {
            _message.Message = body;
            return this;
        }

        public IEmailMessage Build() => _message;
    }
}
