/*
 * Pairs a settable OperationDetail with a settable RawContent string.
 */
using BrivaVan.Models;

namespace BrivaVan.Interfaces
{
    public interface IOperationResult
    {
        OperationDetail OperationDetail { get; set; }
        string RawContent { get; set; }
    }
}
