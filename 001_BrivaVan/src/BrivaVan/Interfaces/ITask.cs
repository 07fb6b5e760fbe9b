/*
 * Four Delay overloads that mirror Task.Delay's signatures, taking milliseconds or a TimeSpan,
 * each with or without a CancellationToken.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrivaVan.Interfaces
{
    public interface ITask
    {
        Task Delay(int millisecondsDelay);
        Task Delay(TimeSpan timeSpan, CancellationToken cancellationToken);
        Task Delay(TimeSpan timeSpan);
        Task Delay(int millisecondsDelay, CancellationToken cancellationToken);
    }
}
