/*
 * Bundles the parts of one upload under its upload id: the data item and its tags, the version and
 * its tags, the previous version id, the content packet and the blob storage.
 */
using System;
using System.Collections.Generic;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IUploadPacket : IDatabaseObject, IBaseObject
    {
        Guid UploadId { get; set; }

        Data Data { get; set; }

        Dictionary<string, string> DataTags { get; set; }

        DataVersion DataVersion { get; set; }

        Guid PreviousDataVersionId { get; set; }

        Dictionary<string, string> DataVersionTags { get; set; }

        DataPacket DataPacket { get; set; }

        BlobStorage BlobStorage { get; set; }
    }
}
