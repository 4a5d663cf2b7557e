/*
 * Tracks one user's uploads of one data item: first and latest upload times as UTC ticks, and the
 * id and number of the latest version.
 */
using System;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IUploadInfo : IBaseObject
    {
        Guid DataId { get; set; }

        Guid UserId { get; set; }

        long FirstUploadTimeUtcTicks { get; set; }

        long LatestUploadTimeUtcTicks { get; set; }

        Guid LatestDataVersionId { get; set; }

        int LatestDataVersionNumber { get; set; }
    }
}
