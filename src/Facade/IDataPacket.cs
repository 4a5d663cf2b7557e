using System;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Represents a DataPacket object. It can be either a FullDataPacket or a
    /// DataChangePacket.
    /// </summary>
    public interface IDataPacket : IHistoryObject
    {
        #region Properties

        /// <summary>
        /// The data object identifier this packet belongs to.
        /// </summary>
        Guid DataId { get; }

        /// <summary>
        /// The data version identifier this packet belongs to.
        /// </summary>
        Guid DataVersionId { get; }
        
        #region Managed data content information

        /// <summary>
        /// The data content unique identifier. Managed by the data service.
        /// Null, if packet holds no content.
        /// </summary>
        Guid DataContentId { get; set; }

        /// <summary>
        /// Gets or sets the data content checksum - a string that is unique on each data content file.
        /// Managed by data sharing facade.
        /// Null, if packet holds no content.
        /// </summary>
        string DataContentChecksum { get; set; }

        /// <summary>
        /// Gets or sets the size of the data content such as zip file in bytes.
        /// Managed by data sharing facade.
        /// Zero, if packet holds no content.
        /// </summary>
        long DataContentSize { get; set; }

        /// <summary>
        /// Gets or sets the original file name of the packet data content such as zip file.
        /// Managed by data sharing facade.
        /// Null, if packet holds no content.
        /// </summary>
        string OriginalFileName { get; set; }
        #endregion

        /// <summary>
        /// Gets the change set identifier.
        /// </summary>
        Guid ChangeSetId { get; }
        #endregion
    }
}
