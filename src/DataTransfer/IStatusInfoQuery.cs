/*
 * A query that carries one status message string.
 */
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IStatusInfoQuery : IQuery, IMessage
    {
        string StatusMessage { get; set; }
    }
}
