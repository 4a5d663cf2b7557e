/*
 * Polling result carrying the channel name, an optional DataId and the notifications, typed as the
 * abstract DataSharingNotification so that subtypes such as DataVersionNotification share one
 * list. Both constructors start it empty.
 */
using System.Collections.Generic;

namespace Tekla.DataSharing.DataTransfer
{
    public class EventsPollingQueryResult : QueryResult, IEventsPollingQueryResult
    {
        public EventsPollingQueryResult()
        {
            Notifications = new List<DataSharingNotification>();
        }

        public EventsPollingQueryResult(string channelName)
        {
            if(string.IsNullOrWhiteSpace(channelName)) { throw new System.ArgumentNullException("channelName"); }

            ChannelName = channelName;
            Notifications = new List<DataSharingNotification>();
        }
        
        public string ChannelName { get; set; }
        public System.Guid DataId { get; set; }
        public List<DataSharingNotification> Notifications { get; set; }
    }
}
