/*
 * Result of a download request, carrying the data item, its versions, packets and users, a shared
 * access signature URL and content baselines. SetProperties receives the baselines grouped by data
 * version id and stores them flattened into one string-keyed dictionary. The constructor creates
 * empty collections, so an unfilled result reads as empty rather than null.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Tekla.DataSharing.DataTransfer
{
    public class DownloadQueryResult : ListQueryResult, IDownloadQueryResult
    {
        public DownloadQueryResult()
        {
            DataVersions = new List<DataVersion>();
            DataPackets = new List<DataPacket>();
            ContentBaselines = new Dictionary<string, string>();
            Users = new Dictionary<Guid, User>();
            // Caching stays allowed unless SetProperties passes false.
            LocalCacheAllowed = true;
        }

        public void SetProperties(Guid downloadId, string sharedAccessSignatureUrl, Data data, List<DataVersion> dataVersions, List<DataPacket> dataPackets, Guid precedingDataVersionId, bool localCacheAllowed, Dictionary<Guid, Dictionary<string, string>> contentBaselinesByDataVersionId, Dictionary<Guid, User> users)
        {
            // Every argument except the URL and the two plain values is validated before any
            // assignment, so a failed call changes nothing.
            if (downloadId == Guid.Empty) { throw new ArgumentNullException("downloadId"); }
            if (data == null) { throw new ArgumentNullException("data"); }
            if (dataVersions == null) { throw new ArgumentNullException("dataVersions"); }
            if (dataPackets == null) { throw new ArgumentNullException("dataPackets"); }
            if (contentBaselinesByDataVersionId == null) { throw new ArgumentNullException("contentBaselinesByDataVersionId"); }
            if (users == null) { throw new ArgumentNullException("users"); }
            
            DownloadId = downloadId;
            SharedAccessSignatureUrl = sharedAccessSignatureUrl;
            Data = data;
            DataVersions = dataVersions;
            DataPackets = dataPackets;
            PrecedingDataVersionId = precedingDataVersionId;
            LocalCacheAllowed = localCacheAllowed;
            // Entries are added to the existing ContentBaselines dictionary rather than to a new
            // one, so entries from an earlier call remain, and a repeated key makes Dictionary.Add
            // throw ArgumentException.
            SetContentBaselines(contentBaselinesByDataVersionId, ContentBaselines); // Network transfer format conversion
            Users = users;
        }

        /// <summary>
        /// Each key is the Guid in its default hyphenated text, then a space, then the content id;
        /// a version id g holding content ids "a" and "b" yields keys "g a" and "g b" with their
        /// values. Guid text contains no spaces, so the first space always separates the two parts.
        /// </summary>
        private void SetContentBaselines(Dictionary<Guid, Dictionary<string, string>> contentBaselinesByDataVersionId, Dictionary<string, string> contentBaselines) // For data transfer format conversion
        {
            var key = new StringBuilder();
            foreach(Guid id in contentBaselinesByDataVersionId.Keys)
            {
                foreach(var pair in contentBaselinesByDataVersionId[id])
                {
                    // A single StringBuilder is reused for every key, so it has to be cleared
                    // first each time.
                    key.Clear();
                    key.Append(id);
                    key.Append(" ");
                    key.Append(pair.Key);
                    contentBaselines.Add(key.ToString(), pair.Value);
                }
            }
        }

        public Guid DownloadId { get; set; }
        public string SharedAccessSignatureUrl { get; set; }
        public bool LocalCacheAllowed { get; set; }
        public Data Data { get; set; }
        public List<DataVersion> DataVersions { get; set; }
        public List<DataPacket> DataPackets { get; set; }
        public Guid PrecedingDataVersionId { get; set; }
        public Dictionary<string, string> ContentBaselines { get; set; } // DataVersionId + " " + contentId
        public Dictionary<Guid, User> Users { get; set; }
    }
}
