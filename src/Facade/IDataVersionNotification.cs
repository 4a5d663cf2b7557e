using System;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// The interface for data version notifications.
    /// Note! The notifications are not yet implemented. 
    /// </summary>
    public interface IDataVersionNotification : IDataSharingNotification
    {
        /// <summary>
        /// Data identifier.
        /// </summary>
        Guid DataId { get; }

        /// <summary>
        /// Gets the type of the data version event.
        /// </summary>
        DataVersionEventType EventType { get; }
    }
}
