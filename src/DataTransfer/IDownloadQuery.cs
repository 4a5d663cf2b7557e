/*
 * Requests a download of one data item between a baseline and a target version, each given both by
 * number and by Guid. It carries a BytesDownloaded count and inherits paging from IListQuery.
 */
using System;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IDownloadQuery : IListQuery, IQuery, IMessage
    {
        Guid DownloadId { get; set; }

        Guid DataId { get; set; }

        int BaselineDataVersionNumber { get; set; }

        int TargetDataVersionNumber { get; set; }

        Guid BaselineDataVersionId { get; set; }

        Guid TargetDataVersionId { get; set; }

        long BytesDownloaded { get; set; }
    }
}
