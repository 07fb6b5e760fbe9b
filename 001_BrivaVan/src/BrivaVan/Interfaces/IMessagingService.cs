/*
 * Contract for sending an email and placing a phone call.
 */
namespace BrivaVan.Interfaces
{
    public interface IMessagingService
    {
        void SendEmail(string emailAddress, string subject, string body);
        void MakeCall(string number);
    }
}
