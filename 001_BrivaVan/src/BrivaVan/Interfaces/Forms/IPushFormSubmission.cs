/*
 * Async push of pending form submissions, returning an int; both arguments are optional.
 */
using System;
using System.Threading.Tasks;

namespace BrivaVan.Interfaces.Forms
{
    public interface IPushFormSubmission
    {
        Task<int> PushPendingSubmissionsToServer(Guid SubmissionId = default(Guid), bool completed = false);
    }
}
