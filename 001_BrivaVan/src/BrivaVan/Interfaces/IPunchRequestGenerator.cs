/*
 * Async builder of an IRequest plus an OperationDetail from sin, pin and a RequestType; the login
 * and NFC flags default to false.
 */
using System.Threading.Tasks;
using BrivaVan.Models;
using BrivaVan.Settings;

namespace BrivaVan.Interfaces
{
    public interface IPunchRequestGenerator
    {
        Task<(IRequest requestData, OperationDetail operationDetail)> CreatePunchRequestDataAsync(string sin, string pin, RequestType requestType, bool isLogin = false, bool isNFCScan = false);
    }
}
