namespace BrivaVan.Models
{
    /// <summary>
    /// OperationDetail code of a request that threw: the generic exception code.
    /// </summary>
    public enum RequestResult
    {
        RequestFailed = 999
    }
}
