/*
 * Returns the notifications for a polled channel and data item, under the same channel name and
 * data id that the polling query holds.
 */
using System;
using System.Collections.Generic;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IEventsPollingQueryResult : IQueryResult, IMessage
    {
        string ChannelName { get; set; }

        Guid DataId { get; set; }

        List<DataSharingNotification> Notifications { get; set; }
    }
}
