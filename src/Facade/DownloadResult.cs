/*
 * Collects what a download returns: data items, their versions and packets, per-version content
 * baselines, and transfer statistics. Each Append call converts one query result through
 * DtToDsTypesFactory and adds its items. For each new version id, Append fills the New baseline
 * map with that version's baselines and the Old map with those of the version before it.
 * GetContentBaselines picks one version's entries out of the flat key-value list.
 */
using System;
using Tekla.DataSharing.DataTransfer;

namespace Tekla.DataSharing.Facade
{
    public class DownloadResult : Result, IDownloadResult
    {
        /// <summary>
        /// A lock object that must be non-null; the same instance is handed to TransferStatistics.
        /// </summary>
        private object _sync;

        internal DownloadResult(object sync, Guid downloadId)
            : base(downloadId)
        {
            if (sync == null)
            {
                throw new ArgumentNullException("sync");
            }

            _sync = sync;

            if (downloadId == Guid.Empty)
            {
                throw new ArgumentNullException("downloadId");
            }

            DownloadId = downloadId;
            DataList = new DataList();
            DataVersionList = new DataVersionList();
            DataPacketList = new DataPacketList();

            NewContentBaselinesByDataVersionId = new ContentBaselinesDictionary();
            OldContentBaselinesByDataVersionId = new ContentBaselinesDictionary();

            TransferStatistics = new TransferStatistics(_sync);
        }

        public Guid DownloadId { get; internal set; }

        public IDataList DataList { get; internal set; }

        public IDataVersionList DataVersionList { get; internal set; }

        public IDataPacketList DataPacketList { get; internal set; }

        public IContentBaselinesDictionary NewContentBaselinesByDataVersionId { get; internal set; }

        public IContentBaselinesDictionary OldContentBaselinesByDataVersionId { get; internal set; }

        public ITransferStatistics TransferStatistics { get;  internal set; }

        internal void Append(DownloadQueryResult queryResult)
        {
            // The data is added only if DataList does not already contain it, so whether a
            // repeated Append for one item keeps a single entry depends on how Contains compares.
            var data = DtToDsTypesFactory.CreateData(queryResult.Data, queryResult.Users);

            if (!DataList.Contains(data))
            {
                DataList.Add(data);
            }

            // These checks run after the data was added, so a failing call can leave DataList
            // changed while versions and packets stay untouched.
            if (queryResult.ContentBaselines == null)
            {
                throw new ArgumentException("DownloadQueryResult.ContentBaselines is null.");
            }

            // Versions and packets must pair up one to one; for example, 3 versions need 3
            // packets. Only the counts are compared, not the ids.
            if (queryResult.DataVersions.Count != queryResult.DataPackets.Count)
            {
                throw new ArgumentException("DownloadQueryResult.DataVersions count does not match with data packets count.");
            }

            foreach (var dataVersionDt in queryResult.DataVersions)
            {
                DataVersionList.Add(DtToDsTypesFactory.CreateDataVersion(dataVersionDt, queryResult.Users));
            }

            var previousDataVersionId = Guid.Empty;
            var currentDataVersionId = Guid.Empty;

            foreach (var dataPacketDt in queryResult.DataPackets)
            {
                DataPacketList.Add(DtToDsTypesFactory.CreateDataPacket(dataPacketDt, queryResult.Users));

                // Dictionary.Add throws ArgumentException when the version id is already a key, so
                // each packet's version id must be new across all Appends to this result. The
                // empty placeholders are replaced below.
                NewContentBaselinesByDataVersionId.Add(dataPacketDt.DataVersionId, new System.Collections.Generic.Dictionary<string, string>());
                OldContentBaselinesByDataVersionId.Add(dataPacketDt.DataVersionId, new System.Collections.Generic.Dictionary<string, string>());

                // The first packet's predecessor is PrecedingDataVersionId, and later the
                // predecessor is the previous packet's version. Example: with preceding P and
                // packets for A then B, New[A] gets A's baselines and Old[A] gets P's; New[B] gets
                // B's and Old[B] gets A's.
                if (currentDataVersionId == Guid.Empty)
                {
                    previousDataVersionId = queryResult.PrecedingDataVersionId;
                    currentDataVersionId = dataPacketDt.DataVersionId;
                }
                else if (currentDataVersionId != dataPacketDt.DataVersionId)
                {
                    previousDataVersionId = currentDataVersionId;
                    currentDataVersionId = dataPacketDt.DataVersionId;
                }
                else
                {
                    continue;
                }

                NewContentBaselinesByDataVersionId[currentDataVersionId]
                    = GetContentBaselines(currentDataVersionId, queryResult.ContentBaselines);

                // With no predecessor, for example when PrecedingDataVersionId is Guid.Empty for
                // the first packet, the old baselines stay empty.
                OldContentBaselinesByDataVersionId[currentDataVersionId]
                    = previousDataVersionId == Guid.Empty
                    ? new System.Collections.Generic.Dictionary<string, string>()
                    : GetContentBaselines(previousDataVersionId, queryResult.ContentBaselines);
            }
        }

        /// <summary>
        /// Keys are a version id, one separator character and a content id. Guid.ToString() gives
        /// the 36-character lowercase form, so the content id starts at index 37, and a key holding
        /// only the prefix and separator is skipped. Matching is case-sensitive, so keys written
        /// with upper-case ids are ignored, and a repeated content id makes Add throw.
        /// </summary>
        private System.Collections.Generic.IDictionary<string, string> GetContentBaselines(Guid dataVersionId, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>> queryResultContentBaselines)
        {
            var contentBaselines = new System.Collections.Generic.Dictionary<string, string>();

            foreach (var pair in queryResultContentBaselines)
            {
                if (pair.Key.StartsWith(dataVersionId.ToString()))
                {
                    // +1 for the separator between the data version id and the content id
                    var index = dataVersionId.ToString().Length + 1;

                    if (pair.Key.Length > index)
                    {
                        var contentId = pair.Key.Substring(index);
                        contentBaselines.Add(contentId, pair.Value);
                    }
                }
            }

            return contentBaselines;
        }
    }
}
