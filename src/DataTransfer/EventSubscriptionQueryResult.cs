/*
 * Result that echoes a channel name, a DataId and notification type names. Both constructors
 * create an empty NotificationTypes list, and only the second requires a channel name that is not
 * null, empty or whitespace.
 */
using System.Collections.Generic;

namespace Tekla.DataSharing.DataTransfer
{
    public class EventSubscriptionQueryResult : QueryResult, IEventSubscriptionQueryResult
    {
        public EventSubscriptionQueryResult()
        {
            NotificationTypes = new List<string>();
        }

        public EventSubscriptionQueryResult(string channelName)
        {
            if(string.IsNullOrWhiteSpace(channelName)) { throw new System.ArgumentNullException("channelName"); }

            ChannelName = channelName;
            NotificationTypes = new List<string>();
        }

        public string ChannelName { get; set; }
        public System.Guid DataId { get; set; }
        public List<string> NotificationTypes { get; set; }
    }
}
