/*
 * Holds the working state of one download. It extends the shared transfer state with the data
 * identifier, mode, target folder and per-packet callback, the baseline and target versions, the
 * blob downloads, the result, and running counts of bytes and packets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Tekla.DataSharing.BlobStorage;

namespace Tekla.DataSharing.Facade
{
    internal interface IDownloadSet : ITransferSet
    {
        #region Properties

        Guid DownloadId { get; set; }

        Guid DataId { get; set; }

        DownloadMode DownloadMode { get; set; }

        DirectoryInfo DownloadFolder { get; set; }

        /// <summary>
        /// Receives an IDownloadContext, which carries PacketNumber and PacketCount alongside the
        /// packet.
        /// </summary>
        Action<IDownloadContext> PacketDownloadedCallback { get; set; }

        /// <summary>
        /// Versions appear both by number and by Guid because the public download overloads accept
        /// either form.
        /// </summary>
        int BaselineDataVersionNumber { get; set; }

        int TargetDataVersionNumber { get; set; }

        Guid BaselineDataVersionId { get; set; }

        Guid TargetDataVersionId { get; set; }

        ICollection<IBlobDownload> BlobDownloads { get; set; }

        DownloadResult DownloadResult { get; set; }

        long BytesLoaded { get; set; }

        int DataPacketCount { get; set; }

        string DataPacketTypes { get; set; }

        string DataPacketIds { get; set; }
        #endregion
    }
}
