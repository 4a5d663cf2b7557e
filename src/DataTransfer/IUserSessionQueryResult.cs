using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    /// <summary>
    /// Result of a user session query.
    /// </summary>
    public interface IUserSessionQueryResult : IQueryResult, IMessage
    {
    }
}
