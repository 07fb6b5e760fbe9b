/*
 * Four public strings, Grant_Type, Resource, Client_Id and Client_Secret, with no behavior.
 */
namespace BrivaVan.Models.WebService
{
    public class OAuthRequestData
    {
        public string Grant_Type;
        public string Resource;
        public string Client_Id;
        public string Client_Secret;
    }
}
