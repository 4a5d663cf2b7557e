using System;
using System.Collections.Generic;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Interface holding task context information used in different task callbacks.
    /// </summary>
    /// <seealso cref="Tekla.DataSharing.Facade.IBaseObject" />
    public interface IDownloadContext : IBaseObject
    {
        /// <summary>
        /// Gets the download identifier.
        /// </summary>
        Guid DownloadId { get; }

        /// <summary>
        /// Gets the Data.
        /// </summary>
        IData Data { get; }

        /// <summary>
        /// Gets the data version.
        /// </summary>
        IDataVersion DataVersion { get; }

        /// <summary>
        /// Gets the data packet.
        /// </summary>
        IDataPacket DataPacket { get; }

        /// <summary>
        /// Gets the new content baselines dictionary.
        /// </summary>
        IDictionary<string, string> NewContentBaselines { get; }

        /// <summary>
        /// Gets the old content baselines dictionary.
        /// </summary>
        IDictionary<string, string> OldContentBaselines { get; }

        /// <summary>
        /// Gets the current packet number in the download.
        /// </summary>
        int PacketNumber { get; }

        /// <summary>
        /// Gets the number of packets in the download.
        /// </summary>
        int PacketCount { get; }

        /// <summary>
        /// Gets the user object which is transferred as is via the service.
        /// </summary>
        /// <value>The user object.</value>
        object UserObject { get; }
    }
}
