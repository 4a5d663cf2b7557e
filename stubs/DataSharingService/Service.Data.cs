// Stand-in for the data sharing service: data items, versions, uploads and the access levels they
// are checked against.
namespace DataSharingService
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using Tekla.DataSharing.DataTransfer;

    public sealed partial class Service
    {
        private const int Denied = 1;
        private const int Viewer = 10;
        private const int Editor = 20;
        private const int Owner = 30;

        private readonly Dictionary<Guid, Data> _data = new Dictionary<Guid, Data>();
        private readonly Dictionary<Guid, List<DataVersion>> _versions = new Dictionary<Guid, List<DataVersion>>();
        private readonly Dictionary<Guid, Dictionary<string, string>> _contentBaselines = new Dictionary<Guid, Dictionary<string, string>>();
        private readonly Dictionary<Guid, Dictionary<Guid, UserAccessLevel>> _access = new Dictionary<Guid, Dictionary<Guid, UserAccessLevel>>();
        private readonly Dictionary<Guid, PendingUpload> _uploads = new Dictionary<Guid, PendingUpload>();
        private readonly Dictionary<Guid, Guid> _locks = new Dictionary<Guid, Guid>();

        private void AddDataHandlers()
        {
            _handlers["ListData"] = ListData;
            _handlers["GetData"] = GetData;
            _handlers["UpdateData"] = UpdateData;
            _handlers["DeleteData"] = DeleteData;
            _handlers["ListDataVersions"] = ListDataVersions;
            _handlers["GetDataVersion"] = ListDataVersions;
            _handlers["BeginUpload"] = BeginUpload;
            _handlers["AddTags"] = AddTags;
            _handlers["EndUpload"] = EndUpload;
            _handlers["CancelUpload"] = CancelUpload;
            _handlers["ResetUploadTimer"] = ResetUploadTimer;
        }

        private Dictionary<Guid, User> Users()
        {
            return _usersByEmail.Values.ToDictionary(user => user.Id);
        }

        private int LevelOf(User user, Guid dataId)
        {
            Dictionary<Guid, UserAccessLevel> entries;
            UserAccessLevel entry;
            return _access.TryGetValue(dataId, out entries) && entries.TryGetValue(user.Id, out entry) ? entry.AccessLevel.EnumValue : 0;
        }

        /// <summary>
        /// 0 when the user may act on the data with the given level, else the error code: 2 for
        /// unknown or deleted data, 100 for too low a level.
        /// </summary>
        private int CheckAccess(User user, Guid dataId, int level)
        {
            Data data;
            if (!_data.TryGetValue(dataId, out data) || data.IsDeleted)
            {
                return 2;
            }
            return LevelOf(user, dataId) < level ? 100 : 0;
        }

        /// <summary>
        /// The data as the user sees it: with the user's own access level.
        /// </summary>
        private Data DataFor(User user, Data data)
        {
            data.AccessLevel = new AccessLevel { EnumValue = LevelOf(user, data.Id) };
            return data;
        }

        private static OperationInfo Now(User user)
        {
            return new OperationInfo(DateTime.UtcNow.Ticks, user.Id, Guid.NewGuid());
        }

        private QueryResult ListData(User user, Query query)
        {
            var listQuery = (ListDataQuery)query;
            var result = new ListDataQueryResult();
            var dataList = _data.Values
                .Where(data => !data.IsDeleted && LevelOf(user, data.Id) >= Viewer)
                .Where(data => string.IsNullOrEmpty(listQuery.DataType) || data.DataType == listQuery.DataType)
                .Where(data => MatchesTagFilter(data.Tags, listQuery.TagFilter))
                .Skip(listQuery.Skip).Take(listQuery.Take)
                .Select(data => DataFor(user, data)).ToList();
            result.SetProperties(dataList, Users());
            return result;
        }

        /// <summary>
        /// A tag filter is a list of "key=value" conditions separated by ';', read from left to
        /// right; a data matches when it has every one of them.
        /// </summary>
        private static bool MatchesTagFilter(Dictionary<string, string> tags, string tagFilter)
        {
            foreach (var condition in (tagFilter ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var keyValue = condition.Split(new[] { '=' }, 2);
                string value;
                if (!tags.TryGetValue(keyValue[0].Trim(), out value) || (keyValue.Length == 2 && value != keyValue[1].Trim()))
                {
                    return false;
                }
            }
            return true;
        }

        private QueryResult GetData(User user, Query query)
        {
            var dataQuery = (DataQuery)query;
            var result = new DataQueryResult();
            var error = CheckAccess(user, dataQuery.DataId, Viewer);
            if (error != 0)
            {
                return Fail(result, error, "Data " + dataQuery.DataId + " cannot be read.");
            }
            result.SetProperties(DataFor(user, _data[dataQuery.DataId]), Users());
            return result;
        }

        private QueryResult UpdateData(User user, Query query)
        {
            var update = ((DataQuery)query).Data;
            var result = new DataQueryResult();
            var error = CheckAccess(user, update.Id, Editor);
            if (error != 0)
            {
                return Fail(result, error, "Data " + update.Id + " cannot be updated.");
            }
            var data = _data[update.Id];
            if (update.VersionTimestamp == null || !update.VersionTimestamp.SequenceEqual(data.VersionTimestamp))
            {
                return Fail(result, 301, "Data " + update.Id + " was updated by another user meanwhile.");
            }
            data.Name = update.Name;
            data.Description = update.Description;
            data.Tags = update.Tags;
            data.UpdateInfo = Now(user);
            data.VersionTimestamp = Guid.NewGuid().ToByteArray();
            result.SetProperties(DataFor(user, data), Users());
            return result;
        }

        private QueryResult DeleteData(User user, Query query)
        {
            var dataId = ((ListDataQuery)query).DataId;
            var result = new ListDataQueryResult();
            var error = CheckAccess(user, dataId, Owner);
            if (error != 0)
            {
                return Fail(result, error, "Data " + dataId + " cannot be deleted.");
            }
            var data = _data[dataId];
            data.IsDeleted = true;
            data.DeleteInfo = Now(user);
            result.SetProperties(new List<Data> { DataFor(user, data) }, Users());
            return result;
        }

        /// <summary>
        /// The versions after the baseline up to the target, by id or by number; no baseline
        /// starts from the first version and no target ends at the latest. 0 or the error code.
        /// </summary>
        private int SelectVersions(Guid dataId, Guid baselineId, Guid targetId, int baselineNumber, int targetNumber, out List<DataVersion> selected)
        {
            var versions = _versions[dataId];
            selected = null;
            if (targetNumber == 0)
            {
                targetNumber = int.MaxValue;
            }
            foreach (var bound in new[] { baselineId, targetId }.Where(id => id != Guid.Empty))
            {
                var version = versions.FirstOrDefault(v => v.Id == bound);
                if (version == null)
                {
                    return 2;
                }
                if (bound == baselineId)
                {
                    baselineNumber = version.DataVersionNumber;
                }
                else
                {
                    targetNumber = version.DataVersionNumber;
                }
            }
            selected = versions.Where(v => v.DataVersionNumber > baselineNumber && v.DataVersionNumber <= targetNumber).ToList();
            return 0;
        }

        private QueryResult ListDataVersions(User user, Query query)
        {
            var listQuery = (ListDataVersionsQuery)query;
            var result = new ListDataVersionsQueryResult();
            var error = CheckAccess(user, listQuery.DataId, Viewer);
            List<DataVersion> versions = null;
            if (error == 0 && listQuery.DataVersionId != Guid.Empty)
            {
                versions = _versions[listQuery.DataId].Where(v => v.Id == listQuery.DataVersionId).ToList();
                error = versions.Count == 0 ? 2 : 0;
            }
            else if (error == 0)
            {
                error = SelectVersions(listQuery.DataId, listQuery.BaselineDataVersionId, listQuery.TargetDataVersionId, listQuery.BaselineDataVersionNumber, listQuery.TargetDataVersionNumber, out versions);
            }
            if (error != 0)
            {
                return Fail(result, error, "Versions of data " + listQuery.DataId + " cannot be listed.");
            }
            result.SetProperties(versions.Skip(listQuery.Skip).Take(listQuery.Take).ToList(), Users());
            return result;
        }

        private DataVersion FindVersion(Guid dataVersionId)
        {
            return _versions.Values.SelectMany(versions => versions).FirstOrDefault(version => version.Id == dataVersionId);
        }

        private QueryResult BeginUpload(User user, Query query)
        {
            var upload = (UploadQuery)query;
            var result = new UploadQueryResult { UploadId = upload.UploadId };
            var packet = upload.UploadPacket;
            var dataPacket = packet.DataPacket;
            var version = FindVersion(dataPacket.DataVersionId);
            var error = 0;
            if (packet.Data != null && _data.ContainsKey(upload.DataId))
            {
                error = LevelOf(user, upload.DataId) < Editor ? 202 : 0;
            }
            else if (packet.Data == null)
            {
                error = CheckAccess(user, upload.DataId, Editor);
            }
            if (error == 0 && version != null && version.DataId != upload.DataId)
            {
                error = 203;
            }
            else if (error == 0 && version == null && packet.DataVersion == null)
            {
                error = 2;
            }
            else if (error == 0 && version == null && _versions.ContainsKey(upload.DataId) && _versions[upload.DataId].Count > 0
                && _versions[upload.DataId].Last().Id != packet.PreviousDataVersionId)
            {
                error = 302;
            }
            else if (error == 0 && version != null && dataPacket is FullDataPacket && version.FullDataPacket != null)
            {
                error = 204;
            }
            else if (error == 0 && version != null && dataPacket is DataChangePacket && version.DataChangePacket != null)
            {
                error = 205;
            }
            Guid lockingUpload;
            if (error == 0 && _locks.TryGetValue(upload.DataId, out lockingUpload) && lockingUpload != upload.UploadId)
            {
                error = 303;
            }
            if (error != 0)
            {
                return Fail(result, error, "Upload " + upload.UploadId + " cannot begin.");
            }

            if (upload.UseDataLocking)
            {
                _locks[upload.DataId] = upload.UploadId;
            }
            result.ContainerSas = Path.Combine(_storageFolder, upload.DataId.ToString().ToLowerInvariant());
            Directory.CreateDirectory(result.ContainerSas);
            _uploads[upload.UploadId] = new PendingUpload { Begin = upload, Packet = packet, ContainerSas = result.ContainerSas };
            return result;
        }

        private QueryResult AddTags(User user, Query query)
        {
            var upload = (UploadQuery)query;
            PendingUpload pending;
            if (!_uploads.TryGetValue(upload.UploadId, out pending))
            {
                return Fail(new UploadQueryResult(), 2, "Upload " + upload.UploadId + " does not exist.");
            }
            pending.Packet = upload.UploadPacket;
            return new UploadQueryResult { UploadId = upload.UploadId };
        }

        private QueryResult EndUpload(User user, Query query)
        {
            var upload = (UploadQuery)query;
            var result = new UploadQueryResult();
            PendingUpload pending;
            if (!_uploads.TryGetValue(upload.UploadId, out pending))
            {
                return Fail(result, 2, "Upload " + upload.UploadId + " does not exist.");
            }
            var packet = pending.Packet;
            var dataPacket = packet.DataPacket;
            if (!BlobMatches(Path.Combine(pending.ContainerSas, BlobName(dataPacket)), dataPacket))
            {
                return Fail(result, 300, "The content of packet " + dataPacket.Id + " does not match its checksum and size.");
            }

            var dataId = pending.Begin.DataId;
            Data data;
            if (!_data.TryGetValue(dataId, out data))
            {
                data = packet.Data;
                data.CreateInfo = data.UpdateInfo = Now(user);
                data.Tags = packet.DataTags ?? data.Tags;
                data.VersionTimestamp = Guid.NewGuid().ToByteArray();
                _data.Add(dataId, data);
                _versions.Add(dataId, new List<DataVersion>());
                _access.Add(dataId, new Dictionary<Guid, UserAccessLevel>());
                _access[dataId].Add(user.Id, new UserAccessLevel(user, new AccessLevel { EnumValue = Owner }, Now(user), null, null, Guid.NewGuid()));
            }

            var version = FindVersion(dataPacket.DataVersionId);
            var eventType = DataVersionEventType.FullDataPacketAdded;
            if (version == null)
            {
                version = packet.DataVersion;
                version.DataVersionNumber = _versions[dataId].Count + 1;
                version.CreateInfo = Now(user);
                version.Tags = packet.DataVersionTags ?? version.Tags;
                _versions[dataId].Add(version);
                eventType = DataVersionEventType.DataVersionAdded;
            }
            dataPacket.CreateInfo = Now(user);
            if (dataPacket is FullDataPacket)
            {
                version.FullDataPacket = (FullDataPacket)dataPacket;
            }
            else
            {
                version.DataChangePacket = (DataChangePacket)dataPacket;
            }
            if (pending.Begin.NewContentBaselines != null)
            {
                _contentBaselines[version.Id] = pending.Begin.NewContentBaselines;
            }
            EndPendingUpload(upload.UploadId, false);
            NotifyDataVersionEvent(dataId, eventType);

            result.SetProperties(upload.UploadId, DataFor(user, data), version, Users());
            return result;
        }

        private QueryResult CancelUpload(User user, Query query)
        {
            var upload = (UploadQuery)query;
            EndPendingUpload(upload.UploadId, true);
            return new UploadQueryResult { UploadId = upload.UploadId };
        }

        private QueryResult ResetUploadTimer(User user, Query query)
        {
            var upload = (UploadQuery)query;
            var result = new UploadQueryResult { UploadId = upload.UploadId };
            return _uploads.ContainsKey(upload.UploadId) ? result : Fail(result, 206, "Upload " + upload.UploadId + " has expired.");
        }

        /// <summary>
        /// Forgets a pending upload and releases its lock; a cancelled upload's blob is deleted.
        /// </summary>
        private void EndPendingUpload(Guid uploadId, bool deleteBlob)
        {
            PendingUpload pending;
            if (!_uploads.TryGetValue(uploadId, out pending))
            {
                return;
            }
            _uploads.Remove(uploadId);
            Guid lockingUpload;
            if (_locks.TryGetValue(pending.Begin.DataId, out lockingUpload) && lockingUpload == uploadId)
            {
                _locks.Remove(pending.Begin.DataId);
            }
            if (deleteBlob)
            {
                File.Delete(Path.Combine(pending.ContainerSas, BlobName(pending.Packet.DataPacket)));
            }
        }

        private static string BlobName(DataPacket dataPacket)
        {
            return dataPacket.DataContentId.ToString().ToLowerInvariant() + ".blob";
        }

        private static bool BlobMatches(string path, DataPacket dataPacket)
        {
            if (!File.Exists(path))
            {
                return false;
            }
            using (var stream = File.OpenRead(path))
            using (var md5 = MD5.Create())
            {
                return stream.Length == dataPacket.DataContentSize && Convert.ToBase64String(md5.ComputeHash(stream)) == dataPacket.DataContentChecksum;
            }
        }

        private sealed class PendingUpload
        {
            public UploadQuery Begin { get; set; }

            public UploadPacket Packet { get; set; }

            public string ContainerSas { get; set; }
        }
    }
}
