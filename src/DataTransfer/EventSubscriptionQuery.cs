/*
 * Request that names a channel, with an optional DataId and a list of notification type names.
 */
using System;
using System.Collections.Generic;

namespace Tekla.DataSharing.DataTransfer
{
    public class EventSubscriptionQuery : Query, IEventSubscriptionQuery
    {
        public EventSubscriptionQuery()
        {
        }

        public EventSubscriptionQuery(string command, string channelName, Guid id) : base(command, id)
        {
            if (string.IsNullOrWhiteSpace(channelName)) { throw new ArgumentNullException("channelName"); }

            ChannelName = channelName;
            // Only this constructor creates the NotificationTypes list; the parameterless one
            // leaves it unset.
            NotificationTypes = new List<string>();
        }

        public string ChannelName { get; set; }
        public Guid DataId { get; set; }
        public List<string> NotificationTypes { get; set; }
    }
}
