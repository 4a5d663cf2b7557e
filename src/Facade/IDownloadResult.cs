using System;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Interface holding a download result.
    /// </summary>
    public interface IDownloadResult : IResult
    {
        /// <summary>
        /// Gets the download identifier.
        /// </summary>
        Guid DownloadId { get; }

        /// <summary>
        /// Gets the list of Datas. Used in downloading Data headers only.
        /// </summary>
        IDataList DataList { get; }

        /// <summary>
        /// Gets the data version list. Used in downloading DataVersions headers only.
        /// </summary>
        IDataVersionList DataVersionList { get; }

        /// <summary>
        /// Gets the data packet list. Used in downloading DataPackets headers only.
        /// </summary>
        IDataPacketList DataPacketList { get; }

        /// <summary>
        /// Gets the new content baselines by data version identifier. Used in downloading DataPackets headers only.
        /// </summary>
        IContentBaselinesDictionary NewContentBaselinesByDataVersionId { get; }

        /// <summary>
        /// Gets the old content baselines by data version identifier. Used in downloading DataPackets headers only.
        /// </summary>
        IContentBaselinesDictionary OldContentBaselinesByDataVersionId { get; }

        /// <summary>
        /// Gets the transfer statistics during download (if any data content).
        /// </summary>
        ITransferStatistics TransferStatistics { get; }
    }
}
