/*
 * Single accessor that returns a response's OperationDetail.
 */
using BrivaVan.Models;

namespace BrivaVan.Interfaces
{
    public interface IResponse
    {
        OperationDetail GetOperationDetail();
    }
}
