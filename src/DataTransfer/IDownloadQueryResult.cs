/*
 * Answers a download query with a shared access signature URL, a local-cache flag, the data item
 * with its versions and packets, the preceding version id, string content baselines and a
 * Guid-keyed user dictionary.
 */
using System;
using System.Collections.Generic;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IDownloadQueryResult : IListQueryResult, IQueryResult, IMessage
    {
        Guid DownloadId { get; set; }

        string SharedAccessSignatureUrl { get; set; }

        bool LocalCacheAllowed { get; set; }

        Data Data { get; set; }

        List<DataVersion> DataVersions { get; set; }

        List<DataPacket> DataPackets { get; set; }

        Guid PrecedingDataVersionId { get; set; }

        Dictionary<string, string> ContentBaselines { get; set; }

        Dictionary<Guid, User> Users { get; set; }
    }
}
