/*
 * A query that carries a single test message string.
 */
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public interface ITestQuery : IQuery, IMessage
    {
        string TestMessage { get; set; }
    }
}
