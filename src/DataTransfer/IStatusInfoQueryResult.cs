using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    /// <summary>
    /// Result of a status info query.
    /// </summary>
    public interface IStatusInfoQueryResult : IQueryResult, IMessage
    {
    }
}
