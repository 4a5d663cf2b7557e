/*
 * Returns the session's user and the client timeouts in seconds, keyed by command name.
 */
using System.Collections.Generic;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IUserSessionStartQueryResult : IQueryResult, IMessage
    {
        User User { get; set; }

        Dictionary<string, int> ClientTimeoutSecondsByCommand { get; set; }
    }
}
