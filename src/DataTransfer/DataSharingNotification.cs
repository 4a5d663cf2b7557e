/*
 * Abstract base for notifications that carry an event time in ticks and a string parameter
 * dictionary. The parameterless constructor gets a generated Id from BaseObject; the other passes
 * the given id, which must be non-empty.
 */
using System;
using System.Collections.Generic;

namespace Tekla.DataSharing.DataTransfer
{
    public abstract class DataSharingNotification : BaseObject, IDataSharingNotification
    {
        protected DataSharingNotification()
        {
            Parameters = new Dictionary<string, string>();
        }

        protected DataSharingNotification(long eventTimeUtcTicks, Guid id) : base(id)
        {
            EventTimeUtcTicks = eventTimeUtcTicks;
            Parameters = new Dictionary<string, string>();
        }

        public long EventTimeUtcTicks { get; set; }
        public Dictionary<string, string> Parameters { get; set; }
    }
}
