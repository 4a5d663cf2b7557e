/*
 * A message that delivers a list of data sharing notifications for one named channel.
 */
using System.Collections.Generic;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IEventMessage : IMessage
    {
        string ChannelName { get; set; }

        List<DataSharingNotification> Notifications { get; set; }
    }
}
