/*
 * Asks to subscribe a named channel to a list of notification type names for one data item.
 */
using System;
using System.Collections.Generic;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IEventSubscriptionQuery : IQuery, IMessage
    {
        string ChannelName { get; set; }

        Guid DataId { get; set; }

        List<string> NotificationTypes { get; set; }
    }
}
