/*
 * Internal, since it has no access modifier. It holds upload state: the data item, version,
 * packet, input file stream, blob size, version timestamp, previous version id and upload packet.
 */
using System.IO;
using System;

namespace Tekla.DataSharing.Facade
{
    interface IBlobUpload : IBlobTransfer
    {
        Guid UploadId { get; }

        Data Data { get; set; }

        DataVersion DataVersion { get; set; }

        DataPacket DataPacket { get; set; }

        FileStream InputStream { get; set; }

        long BlobSize { get; set; }

        byte[] VersionTimestamp { get; set; }

        Guid PreviousDataVersionId { get; set; }

        IUploadPacket UploadPacket { get; set; }
    }
}
