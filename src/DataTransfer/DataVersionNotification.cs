/*
 * Notification about one data item, identified by a required non-empty DataId, with an integer
 * event type code that is stored unchecked.
 */
using System;

namespace Tekla.DataSharing.DataTransfer
{
    public class DataVersionNotification : DataSharingNotification, IDataVersionNotification
    {
        public DataVersionNotification()
        {
        }

        /// <summary>
        /// The time and id go to DataSharingNotification, which creates Parameters and rejects an
        /// empty id.
        /// </summary>
        public DataVersionNotification(long eventTimeUtcTicks, Guid dataId, int dataVersionEventType, Guid id) : base(eventTimeUtcTicks, id)
        {
            if (dataId == Guid.Empty) { throw new ArgumentNullException("dataId"); }

            DataId = dataId;
            DataVersionEventType = dataVersionEventType;
        }

        public Guid DataId { get; set; }
        public int DataVersionEventType { get; set; }
    }
}
