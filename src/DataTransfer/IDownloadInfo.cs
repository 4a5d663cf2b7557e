/*
 * Tracks one user's downloads of one data item: first and latest download times as UTC ticks, and
 * the id and number of the latest version.
 */
using System;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IDownloadInfo : IBaseObject
    {
        Guid DataId { get; set; }

        Guid UserId { get; set; }

        long FirstDownloadTimeUtcTicks { get; set; }

        long LatestDownloadTimeUtcTicks { get; set; }

        Guid LatestDataVersionId { get; set; }

        int LatestDataVersionNumber { get; set; }
    }
}
