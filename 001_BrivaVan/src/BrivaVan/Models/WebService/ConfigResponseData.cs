using BrivaVan.Interfaces;
using BrivaVan.Models.Config;

namespace BrivaVan.Models.WebService
{
    /// <summary>
    /// Response is inherited from BrivaVanConfig. If it is null, GetOperationDetail throws.
    /// </summary>
    public class ConfigResponseData : BrivaVanConfig, IResponse
    {
        public OperationDetail GetOperationDetail()
        {
            return new OperationDetail(Response.Code, Response.Message, "");
        }
    }
}
