/*
 * Describes content being uploaded: the upload and packet ids, the content id, and the content's
 * checksum and size.
 */
using System;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IUploadContentInfo : IBaseObject
    {
        Guid UploadId { get; set; }

        Guid UploadPacketId { get; set; }

        Guid DataContentId { get; set; }

        string DataContentChecksum { get; set; }

        long DataContentSize { get; set; }
    }
}
