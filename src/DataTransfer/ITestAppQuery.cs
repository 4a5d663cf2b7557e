/*
 * A query that names a test run by Guid and name, with its duration and sleep interval as tick
 * counts.
 */
using System;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public interface ITestAppQuery : IQuery, IMessage
    {
        Guid TestId { get; set; }

        string TestName { get; set; }

        long TestDurationTicks { get; set; }

        long TestSleepTicks { get; set; }
    }
}
