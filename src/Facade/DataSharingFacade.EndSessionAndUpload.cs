/*
 * Ends a user session and runs a staged blob upload for the facade. EndUserSession logs the user's
 * details and session length, sends an end-session query, and then clears the session state
 * whether that succeeded, failed or was skipped. SendBeginAndUploadBlobs runs five stages in
 * order: begin-upload, blob upload, packet setting, tagging and end-upload. After each stage it
 * checks UploadResult.Success, and on the first failure it sends a cancel-upload and returns. When
 * every stage succeeds, it records the elapsed time and throughput into the result's statistics.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Tekla.DataSharing.BlobStorageFacade;
using Tekla.DataSharing.DataTransfer;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.Facade
{
    public sealed partial class DataSharingFacade : FeatureFacadeBase, IAuthentication, IAuthorization, IDataExplorer, IDataSharing, ITestApplication
    {
        public async Task<IResult> EndUserSession()
        {
            _logWriter.WriteDelimiter(UserId, SessionId, "EndUserSession");

            // One operation id is shared by the log entries and the query, so they can be matched
            // to each other.
            var endUserSessionOperationId = Guid.NewGuid();
            var endUserSessionResult = new Result();

            try
            {
                // Both the user and the timer must be set. Otherwise only a warning is logged, and
                // control still falls through to the state reset below.
                if (CurrentUser != null && SessionTimer != null)
                {
                    // The same formatted length appears in the log text and is sent as the query's
                    // CommandArgument.
                    var sessionLength = GetFormattedSessionLength(SessionTimer.Elapsed);

                    // Invariant culture keeps the logged and sent text the same whatever the
                    // machine's locale.
                    var domainId = string.Format(CultureInfo.InvariantCulture, "{0} {1}", DomainIdentifier, DomainFacadeVersion);
                    var clientApplicationName = string.Format(CultureInfo.InvariantCulture, "{0} {1}", ClientApplicationName, ClientApplicationVersion);

                    var endUserSessionInfo = new StringBuilder();
                    endUserSessionInfo.Append(string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}, {3}", "EndUserSession",
                                              Environment.NewLine, clientApplicationName, domainId));
                    endUserSessionInfo.Append(Environment.NewLine);
                    endUserSessionInfo.Append(Environment.NewLine + "Current session lasted ");
                    endUserSessionInfo.Append(sessionLength);
                    endUserSessionInfo.Append(Environment.NewLine + "EndUserSession sent as one-way message for the current user:");
                    endUserSessionInfo.Append(Environment.NewLine + "-UserId     : " + CurrentUser.Id);
                    endUserSessionInfo.Append(Environment.NewLine + "-Email      : " + CurrentUser.Email);
                    endUserSessionInfo.Append(Environment.NewLine + "-FirstName  : " + CurrentUser.FirstName);
                    endUserSessionInfo.Append(Environment.NewLine + "-LastName   : " + CurrentUser.LastName);
                    endUserSessionInfo.Append(Environment.NewLine + "-CompanyId  : " + CurrentUser.CompanyId);
                    endUserSessionInfo.Append(Environment.NewLine + "-CompanyName: " + CurrentUser.CompanyName);
                    endUserSessionInfo.Append(Environment.NewLine + "-CountryCode: " + CurrentUser.CountryCode);

                    var endUserSessionLogMessage = endUserSessionInfo.ToString();

                    _logWriter.WriteEvent(UserId, SessionId, endUserSessionOperationId, endUserSessionLogMessage,
                                          LogEventLevel.Information);

                    // This timer covers only the send and the result check, not the whole session.
                    var endUserSessionTimer = StartTimer();

                    var query = new UserSessionQuery("EndUserSession", endUserSessionOperationId)
                    {
                        CurrentUserId = UserId,
                        ClientVersion = Version.ToString(),
                        ClientProcessId = ProcessId,
                        CommandArgument = sessionLength
                    };

                    // Guid.Empty means no event subscription is held, so the parameter is added
                    // only when one exists.
                    if (_eventSubscriptionDataId != Guid.Empty)
                    {
                        query.Parameters.Add("EventSubscriptionDataId", _eventSubscriptionDataId.ToString());
                    }

                    // respond to EndUserSession as soon as we have sent it forward as a one-way
                    await SendAsync(query).ConfigureAwait(false);

                    // finally, check if query succeeded
                    if (QuerySucceeded(query, null, endUserSessionResult))
                    {
                        // The "0" format rounds to whole milliseconds, so 12.6 ms is logged as "13
                        // ms".
                        _logWriter.WriteEvent(UserId, SessionId, endUserSessionOperationId,
                                              "EndUserSession" + ": " + StopTimer(endUserSessionTimer).TotalMilliseconds.ToString("0", CultureInfo.InvariantCulture) + " ms",
                                              LogEventLevel.Information);
                    }

                    // The event channel and subscription are cleared only on this branch, after
                    // the send completed without throwing.
                    _currentDataEventChannelName = string.Empty;
                    _eventSubscriptionDataId = Guid.Empty;
                }
                else
                {
                    _logWriter.WriteEvent(UserId, string.Empty, Guid.Empty, "EndUserSession called before BeginUserSession", LogEventLevel.Warning);
                }
            }
            catch (DataSharingFacadeException dataSharingFacadeException)
            {
                // Neither catch block rethrows. The exception is handed to HandleException
                // together with the result, and the result is still returned below.
                HandleException("EndUserSession", dataSharingFacadeException, endUserSessionResult);
            }
            catch (Exception exception)
            {
                HandleException("EndUserSession", exception, endUserSessionResult);
            }

            // This reset runs after success, after the warning branch and after caught exceptions,
            // so a later session always starts from cleared properties.
            CurrentUser = null;
            SessionId = string.Empty;
            SessionTimer = null;
            ClientApplicationName = null;
            ClientApplicationVersion = null;
            CacheServiceStatus = null;
            LocalStorageStatus = null;

            return endUserSessionResult;
        }

        /// <summary>
        /// Task.Run moves the blocking checksum work onto the thread pool, keeping the caller's
        /// thread free while the file is hashed.
        /// </summary>
        private async Task<string> CalculateMd5ChecksumAsync(FileInfo blobFile, Guid requestMessageId)
        {
            return await Task.Run(() => CalculateMd5Checksum(blobFile, requestMessageId)).ConfigureAwait(false);
        }

        /// <summary>
        /// Expects uploadSet to carry a cancellation token, and it fills in the set's result,
        /// statistics and callbacks. Stage failures are reported through UploadResult rather than
        /// thrown. Only cancellation or a stored exception can escape.
        /// </summary>
        private async Task SendBeginAndUploadBlobs(IUploadSet uploadSet)
        {
            try
            {
                // Initialize statistics
                uploadSet.TransferStatistics = new TransferStatistics(Sync);

                // check if upload was cancelled before initiating upload
                var cancellationToken = uploadSet.CancellationToken;
                // This is checked before any result exists, so a cancellation here reaches the
                // catch block while UploadResult is still unset and is passed on to the caller.
                cancellationToken.ThrowIfCancellationRequested();

                // Initialize result
                uploadSet.UploadResult = new UploadResult(Sync, uploadSet.UploadId);

                // Create a callback method invoked by ReportOnUploadingProgressInfo
                uploadSet.SendResetUploadTimerCallback = SendResetUploadTimer;

                // Get operationId for upload
                var operationId = Guid.NewGuid();

                // Send beginupload now
                await SendBeginUpload(uploadSet, operationId).ConfigureAwait(false);

                // Check if there were exceptions
                if (!uploadSet.UploadResult.Success)
                {
                    // Each stage failure follows the same pattern: send a cancel-upload, then
                    // return without throwing, leaving the failure in UploadResult for the caller.
                    await SendCancelUploadAsync(uploadSet.UploadId).ConfigureAwait(false);
                    return;
                }

                // Initialize timer & set progress callback and variables
                uploadSet.TransferTimer = DsStopwatch.StartNew();
                // The statistics object is recreated here, replacing the one set at the start. The
                // transfer figures therefore count only from after begin-upload, and
                // TransferedBytes is also zeroed explicitly.
                uploadSet.TransferStatistics = new TransferStatistics(Sync);
                if (uploadSet.Progress == null)
                {
                    // A caller-supplied progress handler is kept; the default handler is used only
                    // when none was given.
                    uploadSet.Progress = new Progress<TransferProgressInfo>(OnUploadTransferProgress);
                }
                uploadSet.TransferStatistics.TransferedBytes = 0;

                // Upload blobs
                await UploadBlobs(uploadSet, operationId).ConfigureAwait(false);

                // Check if there were exceptions while uploading blobs
                if (!uploadSet.UploadResult.Success)
                {
                    await SendCancelUploadAsync(uploadSet.UploadId).ConfigureAwait(false);
                    return;
                }

                // Set packets of the uploaded blobs
                var blobUpload = uploadSet.BlobUpload;
                // SetPackets is synchronous and signals failure through UploadResult, like the
                // awaited stages.
                SetPackets(blobUpload);

                // Check if there were exceptions while setting blobs
                if (!uploadSet.UploadResult.Success)
                {
                    await SendCancelUploadAsync(uploadSet.UploadId).ConfigureAwait(false);
                    return;
                }

                // Add tags for blobs
                await SendAddTags(uploadSet, blobUpload).ConfigureAwait(false);

                // Check if there were exceptions while adding tags
                if (!uploadSet.UploadResult.Success)
                {
                    await SendCancelUploadAsync(uploadSet.UploadId).ConfigureAwait(false);
                    return;
                }

                // Send EndUpload
                await SendEndUpload(uploadSet).ConfigureAwait(false);

                // Check if there were exceptions while ending upload
                if (!uploadSet.UploadResult.Success)
                {
                    await SendCancelUploadAsync(uploadSet.UploadId).ConfigureAwait(false);
                    return;
                }

                // Now upload has been fully finished, we have all information needed to set transfer statistics - save time used
                var timeUsed = uploadSet.TransferTimer.Elapsed;
                // The measured span runs from after begin-upload through end-upload, so it
                // includes packet setting and tagging, not just byte transfer.
                uploadSet.TransferStatistics.TimeUsed = timeUsed;

                // Calculate bytes per sec
                if (uploadSet.TransferStatistics.TimeUsed.TotalSeconds > 0)
                {
                    // The guard avoids dividing by a zero duration. For example, 10,000,000 bytes
                    // over 4 seconds gives 2,500,000 bytes per second.
                    uploadSet.TransferStatistics.BytesPerSecond = uploadSet.TransferStatistics.TransferedBytes/uploadSet.TransferStatistics.TimeUsed.TotalSeconds;
                }

                // Statistics are attached to the result only on full success; failed returns leave
                // the result's statistics unset.
                uploadSet.UploadResult.TransferStatistics = uploadSet.TransferStatistics;

                // Write final statistic to log
                WriteLogUploadStatistics(uploadSet, operationId);
            }
            catch (OperationCanceledException)
            {
                // The cancellation path sends its cancel-upload synchronously before deciding
                // whether to rethrow.
                SendCancelUpload(uploadSet.UploadId);

                // An exception stored on the upload set takes precedence over the cancellation and
                // is thrown in its place.
                if (uploadSet.Exception != null)
                {
                    throw uploadSet.Exception;
                }

                // Cancellation is rethrown if no result exists yet (cancelled before UploadResult
                // was created) or if the result still shows success. If a stage already marked
                // failure, the cancellation is swallowed and the caller reads the failed result.
                if (uploadSet.UploadResult == null || uploadSet.UploadResult.Success)
                {
                    throw;
                }
            }
            catch (Exception)
            {
                // Unlike the cancellation path, this handler sends no cancel-upload.
                if (uploadSet.Exception != null)
                {
                    throw uploadSet.Exception;
                }

                // A successful result means the failure was not recorded in it, so the exception
                // is rethrown. A result already marked failed swallows the exception.
                if (uploadSet.UploadResult.Success)
                {
                    throw;
                }
            }
        }
    }
}
