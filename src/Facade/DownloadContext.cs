/*
 * Holds the state of one download. A download id is required at construction. The data, data
 * version, packet, new and old content baselines, packet number and count, and a caller-supplied
 * object are filled in later by code in this assembly through internal setters, while outside code
 * can only read them.
 */
namespace Tekla.DataSharing.Facade
{
    using System;

    /// <summary>
    /// <see cref="IDownloadContext"/> implementation.
    /// </summary>
    public class DownloadContext : BaseObject, IDownloadContext
    {        
        /// <summary>
        /// The internal constructor means only this assembly creates instances; id is passed on to
        /// BaseObject.
        /// </summary>
        internal DownloadContext(Guid downloadId, Guid id) : base(id)
        {
            // An empty Guid counts as a missing download id and raises ArgumentNullException.
            if (downloadId == Guid.Empty)
            {
                throw new ArgumentNullException("downloadId");
            }

            this.DownloadId = downloadId;
        }

        /// <inheritdoc />
        public Guid DownloadId { get; internal set; }

        /// <inheritdoc />
        public IData Data { get; internal set; }

        /// <inheritdoc />
        public IDataVersion DataVersion { get; internal set; }

        /// <inheritdoc />
        public IDataPacket DataPacket { get; internal set; }

        /// <inheritdoc />
        public System.Collections.Generic.IDictionary<string, string> NewContentBaselines { get; internal set; }

        /// <inheritdoc />
        public System.Collections.Generic.IDictionary<string, string> OldContentBaselines { get; internal set; }

        /// <inheritdoc />
        public int PacketNumber { get; internal set; }

        /// <inheritdoc />
        public int PacketCount { get; internal set; }

        /// <inheritdoc />
        public object UserObject { get; internal set; }
    }
}
