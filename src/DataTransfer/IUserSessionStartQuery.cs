/*
 * A query that starts a user session and carries a DomainFacadeInfo string.
 */
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IUserSessionStartQuery : IQuery, IMessage
    {
        string DomainFacadeInfo { get; set; }
    }
}
