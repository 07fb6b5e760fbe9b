/*
 * Forwards each delay overload unchanged to Task.Delay, so callers can depend on a replaceable
 * ITask instead of static timing.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using BrivaVan.Interfaces;

namespace BrivaVan.Wrapper
{
    public class TaskWrapper : ITask
    {
        public Task Delay(int millisecondsDelay)
        {
           return Task.Delay(millisecondsDelay);
        }

        /// <summary>
        /// The overloads that take a token end as cancelled if the token fires before the delay
        /// elapses.
        /// </summary>
        public Task Delay(TimeSpan timeSpan, CancellationToken cancellationToken)
        {
           return Task.Delay(timeSpan, cancellationToken);
        }

        public Task Delay(int millisecondsDelay, CancellationToken cancellationToken)
        {
           return Task.Delay(millisecondsDelay, cancellationToken);
        }

        public Task Delay(TimeSpan timeSpan)
        {
           return Task.Delay(timeSpan);
        }
    }
}
