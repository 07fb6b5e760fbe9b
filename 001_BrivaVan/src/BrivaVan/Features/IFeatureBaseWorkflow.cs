/*
 * Declares a runner for a supplied async workflow, with its web-access check on by default, and a
 * sender of raw request data to a path.
 */
using System;
using System.Threading.Tasks;
using BrivaVan.Models;

namespace BrivaVan.Features
{
    public interface IFeatureBaseWorkflow
    {
        Task<OperationResult> RunNonUiWorkflow(Func<Task<OperationResult>> workflowFuncToRun, bool checkCanAccesWeb = true);
        Task<OperationResult> SendRequestToBackEnd(string requestData, string requestPath);
    }
}
