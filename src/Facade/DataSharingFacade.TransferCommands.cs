/*
 * Sends transfer-control queries to the server and turns the replies into local state. Cancelling
 * an upload and resetting an upload timer are best effort: their failures are logged, and a reset
 * that reports a lost lock or an expired timer cancels the upload's internal token. A download
 * first asks which packets to fetch and creates one BlobDownload per packet in the download set.
 * When the transfer ends, it reports byte counts, timing and the packet details echoed from that
 * first reply. Each query is timed and logged under its own message id.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Tekla.DataSharing.DataTransfer;
using Tekla.Technology.Messaging;
using System.Linq.Expressions;

namespace Tekla.DataSharing.Facade
{
    public sealed partial class DataSharingFacade : FeatureFacadeBase, IFeatureFacade, IAuthentication, IAuthorization, IDataExplorer, IDisposable, IDataSharing, ITestApplication
    {
        #region CancelUpload
                
        /// <summary>
        /// Every exception is caught and logged, including failures from SendQuery, so the returned
        /// task always completes normally. The caller cannot tell whether the cancel reached the
        /// server.
        /// </summary>
        private async Task SendCancelUploadAsync(Guid uploadId)
        {
            // Created before the try so that the catch logs against the same message id as the
            // request.
            var requestMessageId = Guid.NewGuid();
            try
            {
                DsStopwatch uploadTimer = StartTimer();
                var timeout = GetQueryTimeoutSeconds("CancelUpload");
                _logWriter.WriteEvent(UserId, SessionId, requestMessageId, String.Format("{0}, UploadId {1}, waiting for reply {2} s", "CancelUpload", uploadId, timeout), LogEventLevel.Information);

                var query = new UploadQuery("CancelUpload", uploadId, requestMessageId)
                {
                    CurrentUserId = UserId,
                    ClientVersion = this.Version.ToString(),
                    ClientProcessId = this.ProcessId
                };

                var queryResult = await SendQuery<UploadQueryResult>(query, timeout).ConfigureAwait(false);

                // The Result passed to QuerySucceeded is not read again here. Only on success is
                // the elapsed time logged.
                Result result = new Result();
                if (QuerySucceeded(query, queryResult, result))
                {
                    _logWriter.WriteEvent(UserId, SessionId, requestMessageId, String.Format("{0}, UploadId {1}: {2:0} ms", "CancelUpload", uploadId, StopTimer(uploadTimer).TotalMilliseconds), LogEventLevel.Information);
                }
            }
            catch (Exception exc)
            {
                _logWriter.WriteLogException(UserId, SessionId, requestMessageId, "SendCancelUploadAsync", exc);
            }
        }

        #endregion

        #region SendGetBlobStorageDownloadUrl

        /// <summary>
        /// Maps the set's mode to a query name, asks the server for the packet list and, on
        /// success, stores the counters and creates one BlobDownload per packet. It must run before
        /// EndDownloadAsync, which sends back the BytesLoaded, DataPacketIds, DataPacketTypes and
        /// DataPacketCount read here. Exceptions propagate to the caller.
        /// </summary>
        private async Task SendGetBlobStorageDownloadUrl(IDownloadSet downloadSet, Guid requestMessageId)
        {
            string queryName;
            // Only the two listed modes are accepted. Any other value throws before a timer starts
            // or a log entry is written.
            switch (downloadSet.DownloadMode)
            {
                case DownloadMode.FullAndChangePackets:
                    queryName = "DefineFullAndChangePackets"; // Define ALL packets
                    break;
                case DownloadMode.ChangePackets:
                    queryName = "DefineChangePackets";
                    break;
                default:
                    throw new ArgumentException("Download mode is not defined.");
            }

            DsStopwatch downloadTimer = StartTimer();
            var timeout = GetQueryTimeoutSeconds(queryName);
            _logWriter.WriteEvent(downloadSet.UserId, SessionId, requestMessageId, String.Format("{0}, DownloadId {1}: DataId {2}, waiting for reply {3} s", queryName, downloadSet.DownloadId, downloadSet.DataId, timeout), LogEventLevel.Information);

            // Cancellation is checked here and again just before sending. The send itself gets
            // default(CancellationToken), so the set's token cannot stop the query once it has
            // gone out.
            downloadSet.CancellationToken.ThrowIfCancellationRequested();

            var query = new DownloadQuery(queryName, downloadSet.DownloadId, downloadSet.DataId, 0, Int32.MaxValue, requestMessageId)
            {
                CurrentUserId = UserId,
                ClientVersion = this.Version.ToString(),
                ClientProcessId = this.ProcessId,
                BaselineDataVersionId = downloadSet.BaselineDataVersionId,
                TargetDataVersionId = downloadSet.TargetDataVersionId,
                BaselineDataVersionNumber = downloadSet.BaselineDataVersionNumber,
                TargetDataVersionNumber = downloadSet.TargetDataVersionNumber,
            };

            query.Parameters.Add("PacketInfo", "Requested");

            // Cache service and local storage each report an address and version joined by a
            // space. Error text is added only when it is not blank, and nothing is added when the
            // status is null.
            if(CacheServiceStatus != null)
            {
                query.Parameters.Add("CacheService", String.Format("{0} {1}", CacheServiceStatus.ServiceAddress, CacheServiceStatus.ServiceVersion));
                if (!String.IsNullOrWhiteSpace(CacheServiceStatus.ErrorMessage))
                {
                    query.Parameters.Add("CacheServiceError", CacheServiceStatus.ErrorMessage);
                }
            }

            if (LocalStorageStatus != null)
            {
                query.Parameters.Add("LocalStorage", String.Format("{0} {1}", LocalStorageStatus.ServiceAddress, LocalStorageStatus.ServiceVersion));
                if (!String.IsNullOrWhiteSpace(LocalStorageStatus.ErrorMessage))
                {
                    query.Parameters.Add("LocalStorageError", LocalStorageStatus.ErrorMessage);
                }
            }

            downloadSet.CancellationToken.ThrowIfCancellationRequested();

            var queryResult = await SendListQuery<DownloadQueryResult>(query, timeout, default(CancellationToken)).ConfigureAwait(false);

            // On failure, none of the counters, packet strings or blob downloads below are set.
            // The outcome stays in whatever QuerySucceeded wrote to DownloadResult.
            if (QuerySucceeded(query, queryResult, downloadSet.DownloadResult))
            {
                var sasUrl = queryResult.SharedAccessSignatureUrl;
                var localCacheAllowed = queryResult.LocalCacheAllowed;

                // The loop below reads DataList and DataPacketList from DownloadResult after this
                // Append.
                downloadSet.DownloadResult.Append(queryResult);

                // A missing or unparsable value falls back to 0; for example, "abc" fails TryParse
                // and gives 0. DataPacketCount follows the same rule. Missing packet ids or types
                // become empty strings.
                string bytesLoadedResult = queryResult.Parameters.ContainsKey("BytesLoaded") ? queryResult.Parameters["BytesLoaded"] : "0";
                long bytesLoaded;
                if (!Int64.TryParse(bytesLoadedResult, out bytesLoaded))
                {
                    bytesLoaded = 0;
                }

                downloadSet.BytesLoaded = bytesLoaded;
                downloadSet.DataPacketIds = queryResult.Parameters.ContainsKey("DataPacketIds") ? queryResult.Parameters["DataPacketIds"] : string.Empty;
                downloadSet.DataPacketTypes = queryResult.Parameters.ContainsKey("DataPacketTypes") ? queryResult.Parameters["DataPacketTypes"] : string.Empty;
                
                string dataPacketCountResult = queryResult.Parameters.ContainsKey("DataPacketCount") ? queryResult.Parameters["DataPacketCount"] : "0";
                int dataPacketCount;
                if (!Int32.TryParse(dataPacketCountResult, out dataPacketCount))
                {
                    dataPacketCount = 0;
                }
                downloadSet.DataPacketCount = dataPacketCount;

                _logWriter.WriteEvent(downloadSet.UserId, SessionId, requestMessageId, String.Format("{0}, DownloadId {1}: {2:0} ms", queryName, downloadSet.DownloadId, StopTimer(downloadTimer).TotalMilliseconds), LogEventLevel.Information);

                // Construct Download objects out of the retrieved sharedAccessSignatureUrls.
                Data latestDataEntry = downloadSet.DownloadResult.DataList.First();
                // The First call above throws when DataList is empty, so a successful reply must
                // carry at least one data entry. Every packet takes its storage from that first
                // entry and shares the reply's SAS URL and cache flag.
                foreach (IDataPacket dataPacket in downloadSet.DownloadResult.DataPacketList)
                {
                    var id = dataPacket.Id;
                    // Passing the facade's Sync makes every blob download lock the same object as
                    // the facade.
                    IBlobDownload blobDownload = new BlobDownload(Sync, id, downloadSet.DownloadId)
                    {
                        DataPacket = dataPacket,
                        BlobStorage = latestDataEntry.BlobStorage,
                        ContainerSas = sasUrl,
                        LocalCacheAllowed = localCacheAllowed
                    };
                    downloadSet.BlobDownloads.Add(blobDownload);
                    // This adds to any size the set already held; for example, packets of 100 and
                    // 250 bytes raise it by 350.
                    downloadSet.CombinedBlobSize += dataPacket.DataContentSize;
                }                    
            }
        }

        #endregion

        #region EndDownloadAsync

        /// <summary>
        /// Acknowledges a finished download under a fresh message id. Exceptions propagate to the
        /// caller, and unlike the define query, this send receives the set's cancellation token.
        /// </summary>
        private async Task EndDownloadAsync(IDownloadSet downloadSet)
        {
            var endDownloadId = Guid.NewGuid();
            DsStopwatch endDownloadTimer = StartTimer();
            var timeout = GetQueryTimeoutSeconds("EndDownload");
            _logWriter.WriteEvent(downloadSet.UserId, SessionId, endDownloadId, String.Format("{0}, DownloadId {1}: DataId {2}, waiting for reply {3} s", "EndDownload", downloadSet.DownloadId, downloadSet.DataId, timeout), LogEventLevel.Information);

            downloadSet.CancellationToken.ThrowIfCancellationRequested();

            var query = new DownloadQuery("EndDownload", downloadSet.DownloadId, downloadSet.DataId, 0, 0, endDownloadId)
            {
                CurrentUserId = UserId,
                ClientVersion = this.Version.ToString(),
                ClientProcessId = this.ProcessId,
                BytesDownloaded = downloadSet.TransferStatistics.TransferedBytes
            };

            if (CacheServiceStatus != null)
            {
                query.Parameters.Add("CacheService", String.Format("{0} {1}", CacheServiceStatus.ServiceAddress, CacheServiceStatus.ServiceVersion));
                if (!String.IsNullOrWhiteSpace(CacheServiceStatus.ErrorMessage))
                {
                    query.Parameters.Add("CacheServiceError", CacheServiceStatus.ErrorMessage);
                }
            }

            if (LocalStorageStatus != null)
            {
                query.Parameters.Add("LocalStorage", String.Format("{0} {1}", LocalStorageStatus.ServiceAddress, LocalStorageStatus.ServiceVersion));
                if (!String.IsNullOrWhiteSpace(LocalStorageStatus.ErrorMessage))
                {
                    query.Parameters.Add("LocalStorageError", LocalStorageStatus.ErrorMessage);
                }
            }

            // Pass transfer statistics to acknowledge receiving all packets. For load balancing statistics
            query.Parameters.Add("OperationDurationTicks", downloadSet.TransferTimer.ElapsedTicks.ToString());
            // The value sent back is the server's own figure from the define reply, not the
            // locally measured TransferedBytes, which goes in BytesDownloaded.
            query.Parameters.Add("BytesLoaded", downloadSet.BytesLoaded.ToString());

            query.Parameters.Add("DataPacketIds", downloadSet.DataPacketIds);
            query.Parameters.Add("DataPacketTypes", downloadSet.DataPacketTypes);
            query.Parameters.Add("DataPacketCount", downloadSet.DataPacketCount.ToString());

            // The key is sent only for a positive count, so a download that used no cache service
            // bytes omits it entirely.
            if (downloadSet.TransferStatistics.TransferedCacheServiceBytes > 0)
            {
                query.Parameters.Add("CacheServiceBytes", downloadSet.TransferStatistics.TransferedCacheServiceBytes.ToString());
            }

            downloadSet.CancellationToken.ThrowIfCancellationRequested();

            var queryResult = await SendListQuery<DownloadQueryResult>(query, timeout, downloadSet.CancellationToken).ConfigureAwait(false);

            if (QuerySucceeded(query, queryResult, downloadSet.DownloadResult))
            {
                _logWriter.WriteEvent(downloadSet.UserId, SessionId, endDownloadId, String.Format("{0}, DownloadId {1}: {2:0} ms", "EndDownload", downloadSet.DownloadId, StopTimer(endDownloadTimer).TotalMilliseconds), LogEventLevel.Information);
            }
        }

        #endregion

        #region SendResetUploadTimer

        /// <summary>
        /// A timer callback that receives its upload set as an object. The cast sits outside the
        /// try, so a state that is not an IUploadSet faults the returned task. A completed upload
        /// sends nothing.
        /// </summary>
        private async Task SendResetUploadTimer(object state)
        {
            var resetUploadTimerId = Guid.NewGuid();

            var uploadSet = (IUploadSet)state;

            try
            {
                if(!uploadSet.IsTransferCompleted)
                {
                    var uploadResult = await uploadSet.SendResetUploadTimerCallback(uploadSet, resetUploadTimerId);
                    if (!uploadResult.Success)
                    {
                        // Only these two codes stop the upload. Any other unsuccessful reply
                        // leaves the transfer running and is not logged here.
                        if (uploadResult.ErrorCode == ResultErrorCode.PreviousVersionCheckFailed ||
                            uploadResult.ErrorCode == ResultErrorCode.DataIsLockedByAnotherProcess) // Set lock was taken
                        {
                            _logWriter.WriteEvent(UserId, SessionId, resetUploadTimerId, String.Format("{0} failed: {1}, UploadId {2}", "ResetUploadTimer", uploadResult.ErrorMessage, uploadSet.UploadId), LogEventLevel.Warning);

                            // Replaces the set's result with a failure that carries the server's
                            // code and message, so whoever waits on the upload sees why it
                            // stopped.
                            uploadSet.UploadResult = new UploadResult(Sync, uploadSet.UploadId)
                            {
                                Success = false,
                                ErrorCode = uploadResult.ErrorCode,
                                ErrorMessage = uploadResult.ErrorMessage
                            };
                            // Cancel can throw, for example when the source is already disposed or
                            // a registered callback fails. That exception is swallowed so the
                            // failure already recorded stands.
                            try
                            {
                                uploadSet.InternalTokenSource.Cancel(); // Cancel current transfers
                            }
                            catch { }
                        }
                    }
                }
            }
            catch (DataSharingFacadeException dsException)
            {
                _logWriter.WriteEvent(UserId, SessionId, resetUploadTimerId, String.Format("{0} failed: {1}, UploadId {2}", "ResetUploadTimer", dsException.Message, uploadSet.UploadId), LogEventLevel.Error);
                // Only an expired server timer stores the exception on the set and cancels the
                // upload. Other facade errors are logged and nothing more.
                if (dsException.ErrorCode == DataSharingErrorCode.UploadTimerExpired) // Timeout from server
                {
                    uploadSet.Exception = dsException;
                    try
                    {
                        uploadSet.InternalTokenSource.Cancel(); // Cancel current transfers
                    }
                    catch { }
                }
            }
            catch (Exception exception)
            {
                // Any other exception is only logged, and the upload keeps running.
                _logWriter.WriteLogException(UserId, SessionId, resetUploadTimerId, "ResetUploadTimer", exception);
            }
        }

        #endregion
    }
}
