using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    /// <summary>
    /// Ends or closes a user session.
    /// </summary>
    public interface IUserSessionQuery : IQuery, IMessage
    {
    }
}
