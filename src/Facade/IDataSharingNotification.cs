using System;
using System.Collections.Generic;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Interface for different notifications.
    /// Note! The notifications are not yet implemented. 
    /// </summary>
    /// <seealso cref="Tekla.DataSharing.Facade.IBaseObject" />
    public interface IDataSharingNotification : IBaseObject
    {
        /// <summary>
        /// Gets the time in UTC of the event.
        /// Note! The notifications are not yet implemented. 
        /// </summary>
        DateTime EventTimeUtc { get; }

        /// <summary>
        /// Gets the parameters.
        /// Note! The notifications are not yet implemented. 
        /// </summary>
        Dictionary<string, string> Parameters { get; }
    }
}
