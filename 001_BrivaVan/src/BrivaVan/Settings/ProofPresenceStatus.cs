/*
 * Status codes step by ten: 10, 20 and 30; 0 is unnamed.
 */
namespace BrivaVan.Settings
{
    public enum ProofPresenceStatus
    {
        Expected = 10,
        Attempted = 20,
        Success = 30
    }
}
