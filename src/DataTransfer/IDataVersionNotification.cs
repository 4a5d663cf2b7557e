/*
 * Notification about one data item whose event type is a plain int.
 */
using System;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IDataVersionNotification : IDataSharingNotification
    {
        Guid DataId { get; set; }

        int DataVersionEventType { get; set; }
    }
}
