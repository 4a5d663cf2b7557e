/*
 * A blob transfer for a download, adding a read-only download id, a data packet and a local-cache
 * flag.
 */
using System;

namespace Tekla.DataSharing.Facade
{
    public interface IBlobDownload : IBlobTransfer
    {
        Guid DownloadId { get; }

        IDataPacket DataPacket { get; set; }

        bool LocalCacheAllowed { get; set; }
    }
}
