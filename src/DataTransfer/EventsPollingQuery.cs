/*
 * Request that names a channel and an optional DataId; Query checks the command and id, and this
 * constructor checks the channel name.
 */
using System;

namespace Tekla.DataSharing.DataTransfer
{
    // Client asks events from service 
    public class EventsPollingQuery : Query, IEventsPollingQuery
    {
        public EventsPollingQuery()
        {
        }

        public EventsPollingQuery(string command, string channelName, Guid id) : base(command, id)
        {
            if (string.IsNullOrWhiteSpace(channelName)) { throw new ArgumentNullException("channelName"); }

            ChannelName = channelName;
        }

        public string ChannelName { get; set; }
        public Guid DataId { get; set; }
    }
}
