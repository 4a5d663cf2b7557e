/*
 * Carries out the facade's server-side steps. Access changes all go through one logged and timed
 * query. Uploads run as commands: BeginUpload gives the content an id and checksum and receives a
 * container SAS, the blob is copied under that SAS, then EndUpload fills the result lists. The
 * class also routes download and data-version callbacks, looks up per-command timeouts and formats
 * log text. The steps share _logWriter, UserId and SessionId, and an upload set carries the blob
 * upload, its packets, tokens and result from one step to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Tekla.DataSharing.BlobStorage;
using Tekla.DataSharing.DataTransfer;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.Facade
{
    public sealed partial class DataSharingFacade : FeatureFacadeBase, IFeatureFacade, IAuthentication, IAuthorization, IDataExplorer,
        IDataSharing, IDisposable, ITestApplication
    {
        #region IDataSharing implementation

        private async Task<IDownloadResult> DownloadChangePacketContents(
            string command,
            Guid downloadId,
            Guid dataId,
            int baselineDataVersionNumber,
            string downloadFolder,
            Action<IDownloadContext> packetDownloadedCallback,
            IProgress<TransferProgressInfo> progress,
            CancellationToken cancellationToken,
            object userObject)
        {
            // The set is built without a baseline, so the version number is attached before
            // DownloadPacketContents reads the set.
            var downloadSet = CreateDownloadSet(downloadId, dataId, DownloadMode.ChangePackets, downloadFolder, packetDownloadedCallback, progress, cancellationToken, userObject);
            downloadSet.BaselineDataVersionNumber = baselineDataVersionNumber;
            return await DownloadPacketContents(command, downloadSet).ConfigureAwait(false);
        }

        #endregion

        #region IAuthorization implementation

        /// <summary>
        /// Passes the caller's level through unchanged; the deny and revoke methods below use the
        /// same path with a fixed level.
        /// </summary>
        private async Task<IUserAccessResult> GrantDataAccess(
            string command,
            Guid dataId,
            IUserReference userReference,
            AccessLevel accessLevel,
            CancellationToken cancellationToken)
        {
            return await ModifyDataAccess(command, dataId, userReference, accessLevel, cancellationToken).ConfigureAwait(false);
        }

        private async Task<IUserAccessResult> DenyDataAccess(
            string command,
            Guid dataId,
            IUserReference userReference,
            CancellationToken cancellationToken)
        {
            // AccessDenied keeps an entry that blocks the user, unlike the NotDefined level used
            // by revoke.
            return await ModifyDataAccess(command, dataId, userReference, AccessLevel.AccessDenied, cancellationToken).ConfigureAwait(false);
        }

        private async Task<IUserAccessResult> RevokeDataAccess(
            string command,
            Guid dataId,
            IUserReference userReference,
            CancellationToken cancellationToken)
        {
            // NotDefined removes the user's entry.
            return await ModifyDataAccess(command, dataId, userReference, AccessLevel.NotDefined, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the access change and returns the user's entry as the service holds it after the
        /// change.
        /// </summary>
        private async Task<IUserAccessResult> ModifyDataAccess(string command, Guid dataId, IUserReference userReference, AccessLevel accessLevel, CancellationToken cancellationToken)
        {
            // The result object exists before anything can fail, so status checks, query failures
            // and caught exceptions are all reported on the same instance.
            var result = new UserAccessResult();
            // One id ties together the log lines and the query, so the request can be followed
            // through the logs.
            var queryOperationId = Guid.NewGuid();
            try
            {
                // It runs inside the try, so anything it throws reaches HandleException together
                // with result.
                CheckFacadeStatus(result);
                var timeoutSeconds = GetQueryTimeoutSeconds(command);
                _logWriter.WriteEvent(UserId, SessionId, queryOperationId, String.Format("{0}: data {1}, access level {2}, waiting for reply {3} s", command, dataId, accessLevel, timeoutSeconds), LogEventLevel.Information);
                // The token is checked only here; SendQuery is not given it, so a cancel after
                // this point does not end the wait for the reply.
                cancellationToken.ThrowIfCancellationRequested();

                // The logged time covers building the query, sending it and awaiting the reply.
                var operation = StartTimer();
                var query = new ModifyDataUserAuthorizationQuery(command, dataId, DsToDtTypesFactory.CreateUserReference(userReference), DsToDtTypesFactory.CreateAccessLevel(accessLevel), queryOperationId)
                {
                    CurrentUserId = UserId,
                    ClientVersion = Version.ToString(),
                    ClientProcessId = ProcessId
                };
                var queryResult = await SendQuery<IModifyDataUserAuthorizationQueryResult>(query, timeoutSeconds).ConfigureAwait(false);
                if (QuerySucceeded(query, queryResult, result))
                {
                    // On success the result takes the level and users as the service returned
                    // them, not the level that was asked for.
                    result.UserAccessLevel = DtToDsTypesFactory.CreateUserAccessLevel(queryResult.UserAccessLevel, queryResult.Users);
                    // Elapsed time is logged only for a successful query.
                    _logWriter.WriteEvent(UserId, SessionId, queryOperationId, String.Format("{0}: {1:0} ms", command, StopTimer(operation).TotalMilliseconds), LogEventLevel.Information);
                }
            }
            catch (Exception exception)
            {
                HandleException(command, exception, result);
            }
            return result;
        }

        #endregion

        #region IDataExplorer implementation

        private void OnDataVersionNotification(Guid messageId, IDataVersionNotification dataVersionNotification)
        {
            try
            {
                // A notification arriving with no callback registered, or with no payload, is
                // dropped without logging.
                if (_dataVersionEventCallback != null && dataVersionNotification != null)
                {
                    _logWriter.WriteEvent(UserId, SessionId, messageId, string.Format("Calling event callback: Data {0}, {1}", dataVersionNotification.DataId, dataVersionNotification.EventType), LogEventLevel.Information);
                    // The callback runs on the thread pool, so this handler returns without
                    // waiting for it; the catch below covers only the logging and scheduling done
                    // here.
                    Task.Run(() =>
                    {
                        _dataVersionEventCallback(dataVersionNotification);
                    });
                }
            }
            catch (Exception ex)
            {
                _logWriter.WriteLogException(UserId, SessionId, Guid.Empty, "OnDataVersionNotification", ex);
            }
        }

        private void OnEventsPollingException(Exception ex)
        {
            // Polling errors are only logged, under the ListNewEvents name and with an empty
            // operation id.
            _logWriter.WriteLogException(UserId, SessionId, Guid.Empty, "ListNewEvents", ex);
        }

        #endregion

        #region Methods

        private int GetQueryTimeoutSeconds(string command)
        {
            // A command missing from _timeoutSecondsByCommand falls back to
            // DefaultQueryTimeoutSeconds.
            var timeoutSeconds = DefaultQueryTimeoutSeconds;

            if (_timeoutSecondsByCommand.ContainsKey(command))
            {
                timeoutSeconds = _timeoutSecondsByCommand[command];
            }
            return timeoutSeconds;
        }

        private LogWriter CreateLogWriter(Guid processId)
        {
            return new LogWriter(processId);
        }

        private string GetFormattedSessionLength(TimeSpan sessionLength)
        {
            // TotalHours is truncated, not rounded, and seconds are dropped. For 1 h 30 min 50 s,
            // TotalHours is about 1.51, so hours is 1 and minutes is 30, giving "1 h 30 min". For
            // 26 h 5 min it gives "26 h 5 min", because TotalHours counts whole days as hours. For
            // 45 min it gives "45 min".
            var hours = (int)sessionLength.TotalHours;
            var minutes = sessionLength.Minutes;
            return ((hours > 0)
                ? string.Format("{0} h {1} min", hours, minutes)
                : string.Format("{0} min", minutes));
        }

        private static DsStopwatch StartTimer()
        {
            return DsStopwatch.StartNew();
        }

        private static TimeSpan StopTimer(DsStopwatch timer)
        {
            // Returns the time elapsed so far; the stopwatch itself is not halted here.
            return timer.Elapsed;
        }

        private string CalculateMd5Checksum(FileInfo blobFile, Guid requestMessageId)
        {
            _logWriter.WriteEvent(UserId, SessionId, requestMessageId, "Started blob checksum calculation.", LogEventLevel.Information);
            string md5;
            // The file is opened read-only and closed by the using block, even when hashing
            // throws.
            using (var fileStream = new FileStream(blobFile.FullName, FileMode.Open, FileAccess.Read))
            {
                md5 = CalculateMd5Checksum(fileStream);
            }
            _logWriter.WriteEvent(UserId, SessionId, requestMessageId, "Finished blob checksum calculation.", LogEventLevel.Information);
            return md5;
        }

        private string CalculateMd5Checksum(FileStream stream)
        {
            // The position is saved and restored, so a caller can hash a stream it is partway
            // through without losing its place.
            var position = stream.Position;
            stream.Seek(0, SeekOrigin.Begin);
            var checksumProvider = new MD5CryptoServiceProvider();
            var checksum = checksumProvider.ComputeHash(stream);

            // The 16-byte MD5 digest becomes a 24-character Base64 string, which is the form
            // stored as DataContentChecksum.
            var checksumString = Convert.ToBase64String(checksum);
            stream.Seek(position, SeekOrigin.Begin);
            return checksumString;
        }

        private void SendCancelUpload(Guid uploadId)
        {
            // Does not wait on any result, so a caller of this method returns at once.
            SendCancelUploadAsync(uploadId);
        }

        private async Task UploadBlobs(IUploadSet uploadSet, Guid requestMessageId)
        {
            // A blob storage failure is recorded on the upload result, so the caller cancels the
            // upload; any other failure is thrown as HandleException decides.
            try
            {
                await UploadBlobsCheck(uploadSet).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                // When the upload set already holds an exception, that one is reported instead of
                // the exception caught here.
                HandleException("UploadBlobs", uploadSet.Exception ?? exception, uploadSet.UploadResult);
            }
        }

        /// <summary>
        /// Copies the blob of the upload into the container that BeginUpload named.
        /// </summary>
        private async Task UploadBlobsCheck(IUploadSet uploadSet)
        {
            var blobUpload = uploadSet.BlobUpload;
            // The linked source lets the transfer be stopped either through the caller's token or
            // through InternalTokenSource.
            uploadSet.InternalTokenSource = CancellationTokenSource.CreateLinkedTokenSource(uploadSet.CancellationToken);
            // Rewinding is needed because the checksum step restores the earlier position, and the
            // blob must be read from its first byte.
            blobUpload.InputStream.Seek(0, SeekOrigin.Begin);
            // The blob name is derived from the DataContentId set in SendBeginUpload, and
            // ContainerSas comes from the BeginUpload reply; progress reaches
            // OnBlobUploadTransferProgress with uploadSet as its state.
            await new BlobStorageClient().UploadAsync(blobUpload.ContainerSas, GenerateBlobName(blobUpload.DataPacket.DataContentId), blobUpload.InputStream, uploadSet.UploadId, blobUpload.BlobId, OnBlobUploadTransferProgress, uploadSet, uploadSet.InternalTokenSource.Token).ConfigureAwait(false);
            // Set only when UploadAsync finishes without throwing.
            uploadSet.IsTransferCompleted = true;
        }

        private void OnDataPacketDownloaded(IDownloadSet downloadSet, IDownloadContext downloadContext, Guid requestMessageId)
        {
            try
            {
                // Without a set or a registered callback there is nothing to notify, so the method
                // returns without logging.
                if (downloadSet == null)
                    return;

                if (downloadSet.PacketDownloadedCallback == null)
                    return;

                _logWriter.WriteEvent(UserId, SessionId, requestMessageId, string.Format("Calling PacketDownloadedCallback, downloadId {0}, data packet {1} ({2}/{3})", downloadContext.DownloadId, downloadContext.DataPacket.Id, downloadContext.PacketNumber, downloadContext.PacketCount), LogEventLevel.Information);
                downloadSet.PacketDownloadedCallback(downloadContext);
            }
            catch (Exception ex)
            {
                // An exception from the caller's callback is logged after GetOriginalException
                // unwraps it and is not rethrown, so the download is not affected by it.
                var originalException = GetOriginalException(ex);
                _logWriter.WriteLogException(UserId, SessionId, requestMessageId, "OnDataPacketDownloaded", originalException);
            }
        }

        private void SetPackets(IBlobUpload blobUpload)
        {
            // Copies the content id, checksum, size and original file name from the blob upload's
            // packet onto the upload packet's packet, so queries built from the upload packet
            // carry the current content details.
            var uploadPacket = blobUpload.UploadPacket;
            uploadPacket.DataPacket.DataContentId = blobUpload.DataPacket.DataContentId;
            uploadPacket.DataPacket.DataContentChecksum = blobUpload.DataPacket.DataContentChecksum;
            uploadPacket.DataPacket.DataContentSize = blobUpload.DataPacket.DataContentSize;
            uploadPacket.DataPacket.OriginalFileName = blobUpload.DataPacket.OriginalFileName;
        }


        #region Commands sent to server

        private async Task SendAddTags(IUploadSet uploadSet, IBlobUpload blobUpload)
        {
            // Each call uses a fresh message id; the outcome is recorded only as the success or
            // failure that QuerySucceeded writes to the upload result.
            var query = CreateUploadQuery("AddTags", uploadSet, Guid.NewGuid());
            var queryResult = await SendQuery<IUploadQueryResult>(query, GetQueryTimeoutSeconds("AddTags")).ConfigureAwait(false);
            QuerySucceeded(query, queryResult, uploadSet.UploadResult);
        }

        private async Task SendBeginUpload(IUploadSet uploadSet, Guid requestMessageId)
        {
            // The content is identified before the upload begins, so the packet sent describes
            // the blob that follows.
            var blobUpload = uploadSet.BlobUpload;
            // A new content id is made on every BeginUpload, so each attempt names its own blob.
            blobUpload.DataPacket.DataContentId = Guid.NewGuid();
            // Hashing restores the stream position, so the stream is rewound again before the blob
            // is sent.
            blobUpload.DataPacket.DataContentChecksum = CalculateMd5Checksum(blobUpload.InputStream);
            blobUpload.DataPacket.DataContentSize = blobUpload.BlobSize;
            // The upload packet must be built here, because CreateUploadQuery reads
            // BlobUpload.UploadPacket.
            blobUpload.UploadPacket = new UploadPacket(blobUpload.BlobId)
            {
                UploadId = uploadSet.UploadId,
                Data = blobUpload.Data,
                DataTags = blobUpload.Data == null ? null : blobUpload.Data.Tags,
                DataVersion = blobUpload.DataVersion,
                PreviousDataVersionId = blobUpload.PreviousDataVersionId,
                DataVersionTags = blobUpload.DataVersion == null ? null : blobUpload.DataVersion.Tags,
                DataPacket = blobUpload.DataPacket,
                BlobStorage = blobUpload.BlobStorage
            };

            var query = CreateUploadQuery("BeginUpload", uploadSet, requestMessageId);
            // Only BeginUpload carries the content baselines and the data-locking flag; the other
            // commands are built from CreateUploadQuery alone.
            query.NewContentBaselines = DsToDtTypesFactory.CreateTags(uploadSet.NewContentBaselines);
            query.OldContentBaselines = DsToDtTypesFactory.CreateTags(uploadSet.OldContentBaselines);
            query.UseDataLocking = uploadSet.UseDataLocking;
            var queryResult = await SendQuery<IUploadQueryResult>(query, GetQueryTimeoutSeconds("BeginUpload")).ConfigureAwait(false);
            if (QuerySucceeded(query, queryResult, uploadSet.UploadResult))
            {
                // The SAS is stored only on success; UploadBlobsCheck passes it to the blob client
                // to name the target container.
                blobUpload.ContainerSas = queryResult.ContainerSas;
            }
        }

        private UploadQuery CreateUploadQuery(string command, IUploadSet uploadSet, Guid requestMessageId)
        {
            // Every upload command is stamped with the same user, client version and process id,
            // and the data id is read from the blob upload's data packet.
            return new UploadQuery(command, uploadSet.UploadId, requestMessageId)
            {
                CurrentUserId = UserId,
                ClientVersion = Version.ToString(),
                ClientProcessId = ProcessId,
                DataId = uploadSet.BlobUpload.DataPacket.DataId,
                UploadPacket = DsToDtTypesFactory.CreateUploadPacket(uploadSet.BlobUpload.UploadPacket)
            };
        }

        private async Task SendEndUpload(IUploadSet uploadSet)
        {
            var query = CreateUploadQuery("EndUpload", uploadSet, Guid.NewGuid());
            var queryResult = await SendQuery<IUploadQueryResult>(query, GetQueryTimeoutSeconds("EndUpload")).ConfigureAwait(false);
            // The data and data-version lists are filled from the reply only on success; on
            // failure they keep whatever they held before.
            if (QuerySucceeded(query, queryResult, uploadSet.UploadResult))
            {
                uploadSet.UploadResult.DataList = new DataList(queryResult);
                uploadSet.UploadResult.DataVersionList = new DataVersionList(queryResult);
            }
        }

        /// <summary>
        /// Resets upload timer
        /// </summary>
        /// <returns></returns>
        private async Task<IUploadResult> SendResetUploadTimer(IUploadSet uploadSet, Guid requestMessageId)
        {
            // The result is a new object, not uploadSet.UploadResult, so a failed timer reset is
            // reported to this caller and does not overwrite the upload's own result.
            var uploadResult = new UploadResult(Sync, uploadSet.UploadId);
            var query = CreateUploadQuery("ResetUploadTimer", uploadSet, requestMessageId);
            var queryResult = await SendQuery<IUploadQueryResult>(query, GetQueryTimeoutSeconds("ResetUploadTimer")).ConfigureAwait(false);
            QuerySucceeded(query, queryResult, uploadResult);
            return uploadResult;
        }

        #endregion

        private void WriteLogUploadStatistics(IUploadSet uploadSet, Guid requestMessageId)
        {
            var uploadStatistics = uploadSet.UploadResult.TransferStatistics;

            // Bytes become MB by dividing by 1024 × 1024; for example, 5,242,880 bytes is logged
            // as 5.000 MB.
            var uploadedMBytes = uploadStatistics.TransferedBytes / (1024d * 1024d);
            var uploadedMBytesPerSecond = uploadStatistics.BytesPerSecond / (1024d * 1024d);

            string formattedResult;

            // The time unit is the largest that keeps the value small: under 1 s it is shown in
            // ms, under 60 s in seconds, under 60 min in minutes, and otherwise in hours. For
            // example, 90 s fails the first two tests and passes the third, so it is logged as 1.5
            // min.
            if (uploadStatistics.TimeUsed.TotalMilliseconds < 1000)
            {
                var totalMilliseconds = uploadStatistics.TimeUsed.TotalMilliseconds;
                // Count is always logged as 1, because one call reports the statistics of a single
                // upload.
                formattedResult = string.Format("Upload statistics: UploadId {0}, Count: {1}, Totals: {2:0.000} MB, {3:#} ms, {4:0.000} MBytes/s", uploadSet.UploadId, 1, uploadedMBytes, totalMilliseconds, uploadedMBytesPerSecond);
                _logWriter.WriteEvent(UserId, SessionId, requestMessageId, formattedResult, LogEventLevel.Information);
                return;
            }
            if (uploadStatistics.TimeUsed.TotalSeconds < 60)
            {
                var totalSeconds = uploadStatistics.TimeUsed.TotalSeconds;
                formattedResult = string.Format("Upload statistics: UploadId {0}, Count: {1}, Totals: {2:0.000} MB, {3:0.0} s, {4:0.000} MBytes/s", uploadSet.UploadId, 1, uploadedMBytes, totalSeconds, uploadedMBytesPerSecond);
                _logWriter.WriteEvent(UserId, SessionId, requestMessageId, formattedResult, LogEventLevel.Information);
                return;
            }
            if (uploadStatistics.TimeUsed.TotalMinutes < 60)
            {
                var totalMinutes = uploadStatistics.TimeUsed.TotalMinutes;
                formattedResult = string.Format("Upload statistics: UploadId {0}, Count: {1}, Totals: {2:0.000} MB, {3:0.0} min, {4:0.000} MBytes/s", uploadSet.UploadId, 1, uploadedMBytes, totalMinutes, uploadedMBytesPerSecond);
                _logWriter.WriteEvent(UserId, SessionId, requestMessageId, formattedResult, LogEventLevel.Information);
                return;
            }
            // Reached only when the upload took 60 minutes or more; 150 minutes, for example, is
            // logged as 2.5 h.
            var totalHours = uploadStatistics.TimeUsed.TotalHours;
            formattedResult = string.Format("Upload statistics: UploadId {0}, Count: {1}, Totals: {2:0.000} MB, {3:0.0} h, {4:0.000} MBytes/s", uploadSet.UploadId, 1, uploadedMBytes, totalHours, uploadedMBytesPerSecond);
            _logWriter.WriteEvent(UserId, SessionId, requestMessageId, formattedResult, LogEventLevel.Information);
        }

        #endregion
    }
}
