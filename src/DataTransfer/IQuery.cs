/*
 * Base for request messages. It identifies the current user, the client machine, version, process
 * and message, and carries a command argument plus free string parameters.
 */
using System;
using System.Collections.Generic;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IQuery : IMessage
    {
        Guid CurrentUserId { get; set; }

        string ClientMachineName { get; set; }

        string ClientVersion { get; set; }

        Guid ClientProcessId { get; set; }

        Guid ClientMessageId { get; set; }

        string CommandArgument { get; set; }

        Dictionary<string, string> Parameters { get; set; }
    }
}
