/*
 * Answers a subscription query with the same three fields the query holds: channel name, data id
 * and notification type names.
 */
using System;
using System.Collections.Generic;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IEventSubscriptionQueryResult : IQueryResult, IMessage
    {
        string ChannelName { get; set; }

        Guid DataId { get; set; }

        List<string> NotificationTypes { get; set; }
    }
}
