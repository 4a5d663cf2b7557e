using System;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// The interface for an object containing upload content information for calculating the byte size of the upload batch.
    /// </summary>
    /// <seealso cref="Tekla.DataSharing.Facade.IBaseObject" />
    public interface IUploadContentInfo : IBaseObject
    {
        /// <summary>
        /// The unique identifier of the upload. Same as the UploadPacketId given by the user as an upload task action input.
        /// </summary>
        Guid UploadId { get; }

        /// <summary>
        /// The unique identifier of the upload packet. Given by the user as an upload task action input.
        /// </summary>
        Guid UploadPacketId { get; }

        /// <summary>
        /// Guid of the data content received from the blob service.
        /// </summary>
        Guid DataContentId { get; }

        /// <summary>
        /// Checksum of the data content calculated by the service.
        /// </summary>
        string DataContentChecksum { get; }

        /// <summary>
        /// Size of the data content in bytes received from the blob service.
        /// </summary>
        long DataContentSize { get; }
    }
}
