/*
 * Builds query-string GET requests for employee engagement: checking portal credentials,
 * requesting a work item and searching for work. Each method takes the clockin id from
 * ICredentials.ObnedorCode and appends its parameters to a relative endpoint. It then sends an
 * empty body through IRestService and returns the result unchanged. Some null inputs are sent as
 * the literal text "null" rather than left out.
 */
using System;
using System.Web;
using System.Threading.Tasks;
using BrivaVan.Interfaces;
using Unity;
using BrivaVan.Services.Webservice;
using BrivaVan.Models;
using BrivaVan.Models.WebService;
namespace BrivaVan.Features.SearchForWork
{
    public class SearchForWorkWorkflow : ISearchForWorkWorkflow
    {
        private readonly IRestService _restService;
        private readonly ICredentials _credentials;
        private readonly IEncryptor _aesEncryptor;

        /// <summary>
        /// Marks this as the constructor the Unity container uses when it resolves the class.
        /// </summary>
        [InjectionConstructor]
        public SearchForWorkWorkflow(IRestService restService, IEncryptor aesEncryptor, ICredentials credentials)
        {
            _restService = restService;
            _aesEncryptor = aesEncryptor;
            _credentials = credentials;

        }
        public async Task<OperationResult> AuthorizePortalCredentials(string username, string password)
        {
            var clockinId = _credentials.ObnedorCode;
            username = username == null ? "null" : username;
            // The password is trimmed, encrypted and then URL-encoded. A null password is sent as
            // "null" without encryption, and the loop below is then skipped.
            var encPass = password == null ? "null" : HttpUtility.UrlEncode(_aesEncryptor.Encrypt(password.Trim()));
            // The loop exits only when the encoded text contains neither '+' nor '%'. Because
            // UrlEncode turns characters such as '+', '/' and '=' into '%' sequences, the loop
            // effectively keeps an encryption made only of characters that UrlEncode leaves
            // unchanged.
            while (encPass.Contains("+") || encPass.Contains("%")) //sometimes the AES service returns weird characters which break trying to read using UrlEncode
            {
                encPass = HttpUtility.UrlEncode(_aesEncryptor.Encrypt(password.Trim()));
            }
            var endPoint = "employeeapp/1.0/engagement/authorizeportalcredentials" +
                "?clockinId=" + clockinId +
                "&username=" + username +
                "&encryptedPassword=" + encPass
                ;
            var result = await _restService.SendRequestToBackEnd("", endPoint, HttpMethod.Get);
            return result;

        }

        public async Task<OperationResult> RequestWorkItem (string employeeId, string dutyId, string eventId, string comment)
        {
            var clockinId = _credentials.ObnedorCode;
            // Null event and duty ids become the text "null". The employee id is not substituted,
            // and only the comment is URL-encoded.
            eventId = eventId == null ? "null" : eventId;
            dutyId = dutyId == null ? "null" : dutyId;
            var endPoint = "employeeapp/1.0/engagement/requestwork" +
                "?clockinId=" + clockinId +
                "&employeeId=" + employeeId +
                "&dutyId=" + dutyId +
                "&eventId=" + eventId +
                "&comment=" + HttpUtility.UrlEncode(comment)
                ;
            var result = await _restService.SendRequestToBackEnd("", endPoint, HttpMethod.Get);
            return result;

        }

        public async Task<OperationResult> RetrieveWorkItems(string employeeId, string StartDate, string EndDate, int Distance)
        {
            var clockinId = _credentials.ObnedorCode;
            // The dates are appended as the caller formatted them, without encoding. Distance uses
            // int.ToString, so a distance of 25 is sent as "distance=25".
            var endPoint = "employeeapp/1.0/engagement/searchforwork" +
                "?clockinId=" + clockinId +
                "&employeeId=" + employeeId +
                "&startDate=" + StartDate +
                "&endDate=" + EndDate +
                "&distance=" + Distance.ToString()
                ;
            var result = await _restService.SendRequestToBackEnd("", endPoint, HttpMethod.Get);
            return result;

        }
    }
}
