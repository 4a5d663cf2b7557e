/*
 * Base notification: an event time held as a long count of UTC ticks, plus free string parameters.
 */
using System.Collections.Generic;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IDataSharingNotification : IBaseObject
    {
        long EventTimeUtcTicks { get; set; }

        Dictionary<string, string> Parameters { get; set; }
    }
}
