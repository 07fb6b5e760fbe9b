/*
 * Codes step by ten and Unknown is 99; BookOn is 10 here but 1 in CallType.
 */
namespace BrivaVan.Settings
{
    public enum RequestType
    {
        BookOn = 10,
        BookOff = 20,
        CheckCall = 30,
        Sos = 40,
        Unknown = 99
    }
}
