/*
 * Records who performed an operation, by user Guid, and when, as a count of UTC ticks.
 */
using System;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IOperationInfo : IBaseObject
    {
        Guid UserId { get; set; }

        long TimeUtcTicks { get; set; }
    }
}
