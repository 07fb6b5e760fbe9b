// Stand-in for Xam.Plugins.Messaging (EmailAttachment).
namespace Plugin.Messaging
{
    /// <summary>
    /// A file sent with an email.
    /// </summary>
    public class EmailAttachment
    {
        public EmailAttachment(string filePath, string contentType)
        {
            FilePath = filePath;
            ContentType = contentType;
        }

        public string FilePath { get; }

        public string ContentType { get; }
    }
}
