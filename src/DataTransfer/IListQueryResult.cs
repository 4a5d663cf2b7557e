using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    /// <summary>
    /// Result of a list query.
    /// </summary>
    public interface IListQueryResult : IQueryResult, IMessage
    {
    }
}
