/*
 * Holds sin, pin, username, password and ObnedorCode as settable strings, and declares checks of a
 * supplied pin, password or username, a pin validity check and an encrypted password getter.
 */
namespace BrivaVan.Interfaces
{
    public interface ICredentials
    {
        string Sin { get; set; }
        string Pin { get; set; }
        string Password { get; set; }
        string Username { get; set; }
        string ObnedorCode { get; set; }
        bool AuthenticatePin(string pin);
        bool AuthenticatePassword(string password);
        bool AuthenticateUsername(string username);
        bool IsValidPin();
        string GetEncryptedPassword();
    }
}
