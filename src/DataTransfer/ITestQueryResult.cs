/*
 * A result that carries a single response message string.
 */
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public interface ITestQueryResult : IQueryResult, IMessage
    {
        string ResponseMessage { get; set; }
    }
}
