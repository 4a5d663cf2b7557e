/*
 * Polls a named channel for events about one data item.
 */
using System;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IEventsPollingQuery : IQuery, IMessage
    {
        string ChannelName { get; set; }

        Guid DataId { get; set; }
    }
}
