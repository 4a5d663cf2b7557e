/*
 * Message sent on a named channel that carries a list of notifications, each of which may be any
 * DataSharingNotification subtype.
 */
using System;
using System.Collections.Generic;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public class EventMessage : Message, IEventMessage
    {
        public EventMessage()
        {
            Notifications = new List<DataSharingNotification>();
        }

        public EventMessage(string channelName, Guid id)
        {
            if (string.IsNullOrWhiteSpace(channelName)) { throw new ArgumentNullException("channelName"); }
            if (id == Guid.Empty) { throw new ArgumentNullException("id"); }

            ChannelName = channelName;
            // Id is assigned in the body, after the Message base constructor has run, so the
            // message holds the caller's validated non-empty id.
            Id = id;
            Notifications = new List<DataSharingNotification>();
        }

        public string ChannelName { get; set; }
        public List<DataSharingNotification> Notifications { get; set; }
    }
}
