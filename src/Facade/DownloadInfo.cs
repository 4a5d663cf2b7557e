/*
 * A settable record of a user's first and latest download of a data item and the latest version
 * fetched, using DateTime values; only code in this assembly can create it.
 */
using System;

namespace Tekla.DataSharing.Facade
{
    public class DownloadInfo : BaseObject, IDownloadInfo
    {
        internal DownloadInfo()
        {
        }

        public Guid DataId { get; set; }

        public Guid UserId { get; set; }

        public DateTime FirstDownloadTimeUtc { get; set; }

        public DateTime LatestDownloadTimeUtc { get; set; }

        public Guid LatestDataVersionId { get; set; }

        public int LatestDataVersionNumber { get; set; }
    }
}
