/*
 * Paged download request for one data item within a download. The constructor requires only
 * DownloadId and DataId; the baseline and target version fields and BytesDownloaded are set
 * through their setters.
 */
using System;

namespace Tekla.DataSharing.DataTransfer
{
    public class DownloadQuery : ListQuery, IDownloadQuery
    {
        public DownloadQuery()
        {
        }
        
        /// <summary>
        /// ListQuery rejects a negative skip or take, and Query checks command and id before the
        /// checks here run.
        /// </summary>
        public DownloadQuery(string command, Guid downloadId, Guid dataId, int skip, int take, Guid id) : base(command, skip, take, id)
        {
            if (downloadId == Guid.Empty) { throw new ArgumentNullException("downloadId"); }
            if (dataId == Guid.Empty) { throw new ArgumentNullException("dataId"); }

            DownloadId = downloadId;
            DataId = dataId;
        }

        public Guid DownloadId { get; set; }
        public Guid DataId { get; set; }
        public int BaselineDataVersionNumber { get; set; }
        public int TargetDataVersionNumber { get; set; }
        public Guid BaselineDataVersionId { get; set; }
        public Guid TargetDataVersionId { get; set; }
        public long BytesDownloaded { get; set; }
    }
}
