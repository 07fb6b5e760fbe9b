/*
 * Holds Token_Type, Access_Token and four numeric expiry fields. As an IResponse, its
 * GetOperationDetail always returns OperationDetail(0) without reading any of them.
 */
using BrivaVan.Interfaces;

namespace BrivaVan.Models.WebService
{
    public class OAuthResponseData : IResponse
    {
        public string Token_Type;
        public int Expires_In;
        public int Ext_Expires_In;
        public long Expires_On;
        public long Not_Before;
        public string Access_Token;

        public OperationDetail GetOperationDetail()
        {
            return new OperationDetail(0);
        }
    }
}
