// Stand-in for the data sharing service: downloads. A download names the packets to fetch, one
// version per packet, with the content baselines of those versions and the container folder.
namespace DataSharingService
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Tekla.DataSharing.DataTransfer;

    public sealed partial class Service
    {
        private readonly HashSet<Guid> _downloads = new HashSet<Guid>();

        private void AddDownloadHandlers()
        {
            _handlers["DefineFullAndChangePackets"] = DefinePackets;
            _handlers["DefineChangePackets"] = DefinePackets;
            _handlers["EndDownload"] = EndDownload;
        }

        /// <summary>
        /// DefineFullAndChangePackets: the newest full packet at or before the target and the
        /// change packets after it up to the target. DefineChangePackets: the change packets after
        /// the baseline up to the target. No target means the latest version.
        /// </summary>
        private QueryResult DefinePackets(User user, Query query)
        {
            var download = (DownloadQuery)query;
            var result = new DownloadQueryResult();
            List<DataVersion> versions = null;
            List<DataPacket> packets = null;
            var error = CheckAccess(user, download.DataId, Viewer);
            if (error == 0 && download.Command == "DefineChangePackets")
            {
                error = SelectVersions(download.DataId, download.BaselineDataVersionId, download.TargetDataVersionId, download.BaselineDataVersionNumber, download.TargetDataVersionNumber, out versions);
            }
            else if (error == 0)
            {
                error = SelectVersions(download.DataId, Guid.Empty, download.TargetDataVersionId, 0, download.TargetDataVersionNumber, out versions);
            }
            if (error == 0)
            {
                var full = download.Command == "DefineChangePackets" ? null : versions.LastOrDefault(v => v.FullDataPacket != null);
                versions = versions.Where(v => v == full || (v.DataChangePacket != null && (full == null || v.DataVersionNumber > full.DataVersionNumber))).ToList();
                packets = versions.Select(v => v == full ? (DataPacket)v.FullDataPacket : v.DataChangePacket).ToList();
                error = full == null && download.Command != "DefineChangePackets" ? 2 : 0;
            }
            if (error != 0)
            {
                return Fail(result, error, "Packets of data " + download.DataId + " cannot be downloaded.");
            }

            var allVersions = _versions[download.DataId];
            var preceding = versions.Count == 0 ? null : allVersions.LastOrDefault(v => v.DataVersionNumber < versions[0].DataVersionNumber);
            var baselines = new Dictionary<Guid, Dictionary<string, string>>();
            foreach (var version in versions.Concat(preceding == null ? new DataVersion[0] : new[] { preceding }).Where(v => _contentBaselines.ContainsKey(v.Id)))
            {
                baselines[version.Id] = _contentBaselines[version.Id];
            }
            var containerSas = Path.Combine(_storageFolder, download.DataId.ToString().ToLowerInvariant());
            result.SetProperties(download.DownloadId, containerSas, DataFor(user, _data[download.DataId]), versions, packets, preceding == null ? Guid.Empty : preceding.Id, false, baselines, Users());
            result.Parameters["DataPacketCount"] = packets.Count.ToString();
            _downloads.Add(download.DownloadId);
            return result;
        }

        private QueryResult EndDownload(User user, Query query)
        {
            var download = (DownloadQuery)query;
            var result = new DownloadQueryResult { DownloadId = download.DownloadId };
            return _downloads.Remove(download.DownloadId) ? result : Fail(result, 2, "Download " + download.DownloadId + " does not exist.");
        }
    }
}
