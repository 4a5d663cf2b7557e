/*
 * Reports a test run's state: id, name and description, remaining time in ticks, a running flag,
 * start and stop times as UTC ticks, error and warning counts, and a results string.
 */
using System;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public interface ITestAppQueryResult : IQueryResult, IMessage
    {
        Guid TestId { get; set; }

        string TestName { get; set; }

        string TestDescription { get; set; }

        long TestTimeRemainingTicks { get; set; }

        bool IsRunning { get; set; }
    
        long StartTimeUtcTicks { get; set; }
    
        long StopTimeUtcTicks { get; set; }

        int ErrorsCount { get; set; }

        int WarningsCount { get; set; }

        string TestResults { get; set; }
    }
}
