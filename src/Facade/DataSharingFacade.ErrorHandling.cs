/*
 * Turns failures from blob storage, service queries and session connections into either a result
 * error code or a thrown DataSharingFacadeException, and tracks progress for multi-blob uploads
 * and downloads. Blob storage calls the per-blob progress callbacks with the owning UploadSet or
 * DownloadSet as UserObject. Each callback folds the blob's bytes into that set's running
 * TransferStatistics, reports a combined TransferProgressInfo, and on failure stores the exception
 * and cancels the set. HandleException unwraps an exception and then routes it. Either it fills an
 * IResult via the CreateResultErrorCode and CreateResultErrorMessage helpers, or it rethrows, or
 * it throws through NewDataSharingFacadeException.
 */
using System;
using System.Collections.Generic;
using System.Linq; //IEnumerable .Select extension
using System.Security.Authentication;
using System.Text;
using System.Threading.Tasks;
using Tekla.DataSharing.BlobStorageFacade;
using Tekla.DataSharing.DataTransfer;
using Tekla.Technology.Messaging;
using BlobStorageException = Tekla.DataSharing.BlobStorageFacade.BlobStorageException;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Defines Tekla DataShare facade.
    /// </summary>
    public sealed partial class DataSharingFacade : FeatureFacadeBase, IFeatureFacade, IAuthentication, IAuthorization, IDataExplorer, IDisposable, IDataSharing, ITestApplication
    {
        /// <summary>
        /// Logs one Information line for a finished download set, choosing the time unit from the
        /// elapsed time. It tries milliseconds under 1 s, then seconds under 60 s, then minutes
        /// under 60 min, and falls back to hours. For example, 5,242,880 bytes in 2,500 ms is not
        /// under 1,000 ms but is 2.5 s, so it logs "5.000 MB, 2.5 s".
        /// </summary>
        private void WriteLogDownloadStatistics(IDownloadSet downloadSet, Guid requestMessageId)
        {
            var statistics = downloadSet.DownloadResult.TransferStatistics;
            // Converts bytes to mebibytes by dividing by 1024 squared, so 1,048,576 bytes prints
            // as 1.000 MB. The speed on the next line is converted the same way.
            var totalValueMb = statistics.TransferedBytes / (1024.0 * 1024.0);
            var totalSpeedMbSec = statistics.BytesPerSecond / (1024.0 * 1024.0);

            if (statistics.TimeUsed.TotalMilliseconds < 1000)
            {
                var totalValueMs = statistics.TimeUsed.TotalMilliseconds;
                // The "#" format drops the fraction of the millisecond value, and a value that
                // rounds to zero prints as an empty field.
                var statisticsMessage = string.Format("Download statistics: DownloadId {0}, Count: {1}, Totals: {2:0.000} MB, {3:#} ms, {4:0.000} MBytes/s", downloadSet.DownloadId, downloadSet.BlobDownloads.Count, totalValueMb, totalValueMs, totalSpeedMbSec);
                _logWriter.WriteEvent(UserId, SessionId, requestMessageId, statisticsMessage, LogEventLevel.Information);
                return;
            }

            if (statistics.TimeUsed.TotalSeconds < 60)
            {
                var totalValueS = statistics.TimeUsed.TotalSeconds;
                var statisticsMessage = string.Format("Download statistics: DownloadId {0}, Count: {1}, Totals: {2:0.000} MB, {3:0.0} s, {4:0.000} MBytes/s", downloadSet.DownloadId, downloadSet.BlobDownloads.Count, totalValueMb, totalValueS, totalSpeedMbSec);
                _logWriter.WriteEvent(UserId, SessionId, requestMessageId, statisticsMessage, LogEventLevel.Information);
                return;
            }

            if (statistics.TimeUsed.TotalMinutes < 60)
            {
                var totalValueMin = statistics.TimeUsed.TotalMinutes;
                var statisticsMessage = string.Format("Download statistics: DownloadId {0}, Count: {1}, Totals: {2:0.000} MB, {3:0.0} min, {4:0.000} MBytes/s", downloadSet.DownloadId, downloadSet.BlobDownloads.Count, totalValueMb, totalValueMin, totalSpeedMbSec);
                _logWriter.WriteEvent(UserId, SessionId, requestMessageId, statisticsMessage, LogEventLevel.Information);
                return;
            }
            {
                var totalValueH = statistics.TimeUsed.TotalHours;
                var statisticsMessage = string.Format("Download statistics: DownloadId {0}, Count: {1}, Totals: {2:0.000} MB, {3:0.0} h, {4:0.000} MBytes/s", downloadSet.DownloadId, downloadSet.BlobDownloads.Count, totalValueMb, totalValueH, totalSpeedMbSec);
                _logWriter.WriteEvent(UserId, SessionId, requestMessageId, statisticsMessage, LogEventLevel.Information);
            }
        }

        /// <summary>
        /// Throws ObjectDisposedException, naming the full facade type, once _disposed has been
        /// set.
        /// </summary>
        private void CheckFacadeStatus(IResult result)
        {
            if (_disposed) throw new ObjectDisposedException(GetType().FullName);
        }

        /// <summary>
        /// Builds the blob name from the content id as its lowercase hyphenated string plus the
        /// ".blob" suffix, so the same id always maps to the same blob.
        /// </summary>
        private static string GenerateBlobName(Guid dataContentId)
        {
            return dataContentId.ToString().ToLowerInvariant() + ".blob";
        }

        /// <summary>
        /// Uses the data id's lowercase hyphenated string as the container name, so every blob of
        /// one data id lands in the same container.
        /// </summary>
        private static string GenerateContainerName(Guid dataId)
        {
            return dataId.ToString().ToLowerInvariant();
        }

        /// <summary>
        /// Blob storage calls this for every progress step of one blob in an upload set.
        /// TransferStatistics.TransferedBytes holds only the bytes of blobs already finished, and
        /// the current blob's partial count is added on top for reporting.
        /// </summary>
        private void OnBlobUploadTransferProgress(BlobTransferProgressInfo progressInfo)
        {
            // The cast sits outside the try, so a UserObject that is not an UploadSet throws to
            // the caller instead of being stored on the set.
            var uploadSet = (UploadSet)progressInfo.UserObject;
            try
            {
                var statusMessage = new StringBuilder();
                statusMessage.Append("BlobUploadProgress ");
                statusMessage.Append(progressInfo.ProgressPercentage);
                statusMessage.Append("%, UploadId ");
                statusMessage.Append(progressInfo.TransferId);
                statusMessage.Append(", BlobId ");
                statusMessage.Append(progressInfo.BlobId);
                _logWriter.WriteEvent(UserId, SessionId, Guid.Empty, statusMessage.ToString(), LogEventLevel.Information);

                // Combined progress is the finished blobs plus the current blob. With one finished
                // blob of 1,000 bytes and 300 bytes of the next one sent, this gives 1,300.
                var transferedBytes = uploadSet.TransferStatistics.TransferedBytes + progressInfo.TransferedBytes;
                uploadSet.TransferStatistics.TimeUsed = uploadSet.TransferTimer.Elapsed;
                // Truncating to whole milliseconds and testing for zero keeps the speed at 0 on
                // the first callbacks. Dividing by zero there would produce an infinite or NaN
                // speed. With 1,300 bytes over 650 ms the speed is 1000 × 1300 / 650 = 2,000 bytes
                // per second.
                var totalMs = (long)uploadSet.TransferStatistics.TimeUsed.TotalMilliseconds;
                uploadSet.TransferStatistics.BytesPerSecond = totalMs == 0 ? 0 : (1000.0 * transferedBytes) / totalMs;

                // Uploads never come from a cache, so the reported cache type is always NotUsed.
                // The total is the combined size of all blobs in the set, not the size of this
                // blob.
                var transferProgressInfo = new TransferProgressInfo(uploadSet.UploadId, transferedBytes, uploadSet.CombinedBlobSize, uploadSet.TransferStatistics.TimeUsed, CacheType.NotUsed, uploadSet.UserObject);
                uploadSet.TransferStatistics.ProgressPercentage = transferProgressInfo.ProgressPercentage;
                if (uploadSet.Progress != null)
                    uploadSet.Progress.Report(transferProgressInfo);

                // When the current blob reports its full size, it is added to the finished total,
                // which becomes the base for the next blob's callbacks. Before that point, its
                // partial bytes stay out of the stored total.
                if (progressInfo.TransferedBytes == progressInfo.BlobSize)
                    uploadSet.TransferStatistics.TransferedBytes += progressInfo.BlobSize;
            }
            catch (Exception exception)
            {
                uploadSet.Exception = exception;
                uploadSet.InternalTokenSource.Cancel();
            }
        }

        /// <summary>
        /// Download counterpart of the upload callback, with the same running-total and speed
        /// rules. It also converts the blob layer's cache type into the facade's CacheType for the
        /// reported progress.
        /// </summary>
        private void OnBlobDownloadTransferProgress(BlobTransferProgressInfo progressInfo)
        {
            var downloadSet = (DownloadSet)progressInfo.UserObject;
            try
            {
                var statusMessage = new StringBuilder();
                statusMessage.Append("BlobDownloadProgress ");
                statusMessage.Append(progressInfo.ProgressPercentage);
                statusMessage.Append("%, DownloadId ");
                statusMessage.Append(progressInfo.TransferId);
                statusMessage.Append(", BlobId ");
                statusMessage.Append(progressInfo.BlobId);
                statusMessage.Append(", CacheType: ");
                statusMessage.Append(progressInfo.CacheType);
                _logWriter.WriteEvent(UserId, SessionId, Guid.Empty, statusMessage.ToString(), LogEventLevel.Information);

                // Adds the finished blobs' bytes to this blob's partial bytes, so progress keeps
                // rising across blobs in the set.
                var transferedBytes = downloadSet.TransferStatistics.TransferedBytes + progressInfo.TransferedBytes;
                downloadSet.TransferStatistics.TimeUsed = downloadSet.TransferTimer.Elapsed;
                var totalMs = (long)downloadSet.TransferStatistics.TimeUsed.TotalMilliseconds;
                downloadSet.TransferStatistics.BytesPerSecond = totalMs == 0 ? 0 : (1000.0 * transferedBytes) / totalMs;

                // Maps the blob layer's cache source to the facade enum. LocalFolder and
                // CacheService keep their meaning, while StorageService and any unlisted value are
                // reported as NotUsed. The NotDefined start value is always overwritten.
                var cacheType = CacheType.NotDefined;
                switch (progressInfo.CacheType)
                {
                    case BlobStorageFacade.CacheType.LocalFolder:
                        cacheType = CacheType.LocalFolder;
                        break;
                    case BlobStorageFacade.CacheType.CacheService:
                        cacheType = CacheType.CacheService;
                        break;
                    case BlobStorageFacade.CacheType.StorageService:
                    default:
                        cacheType = CacheType.NotUsed;
                        break;
                }

                var transferProgressInfo = new TransferProgressInfo(downloadSet.DownloadId, transferedBytes, downloadSet.CombinedBlobSize, downloadSet.TransferStatistics.TimeUsed, cacheType, downloadSet.UserObject);
                downloadSet.TransferStatistics.ProgressPercentage = transferProgressInfo.ProgressPercentage;
                if (downloadSet.Progress != null)
                    downloadSet.Progress.Report(transferProgressInfo);

                // Counts this blob as finished once it reports its full size, as on the upload
                // path.
                if (progressInfo.TransferedBytes == progressInfo.BlobSize)
                    downloadSet.TransferStatistics.TransferedBytes += progressInfo.BlobSize;
            }
            catch (Exception exception)
            {
                downloadSet.Exception = exception;
                downloadSet.InternalTokenSource.Cancel();
            }
        }

        /// <summary>
        /// Has the (sender, args) event-handler shape and forwards the progress info to the
        /// single-argument overload.
        /// </summary>
        private void OnUploadTransferProgress(object sender, TransferProgressInfo progressInfo)
        {
            OnUploadTransferProgress(progressInfo);
        }

        private void OnUploadTransferProgress(TransferProgressInfo progressInfo)
        {

        }

        /// <summary>
        /// Passes the state object to ResetUploadTimerAsync. The returned task is not awaited here.
        /// </summary>
        private void ResetUploadTimer(object state)
        {
            ResetUploadTimerAsync(state);
        }

        private async Task ResetUploadTimerAsync(object state)
        {
        }

        /// <summary>
        /// Has the event-handler shape for download progress and forwards to the single-argument
        /// overload.
        /// </summary>
        private void OnDownloadTransferProgress(object sender, TransferProgressInfo progressInfo)
        {
            OnDownloadTransferProgress(progressInfo);
        }

        private void OnDownloadTransferProgress(TransferProgressInfo progressInfo)
        {

        }

        /// <summary>
        /// Central error routing for a facade command. It either fills the result, for blob storage
        /// errors that map to a result code, or ends by throwing. The command name is used in every
        /// thrown message as "&lt;command&gt; failed on &lt;ExceptionType&gt;: &lt;message&gt;".
        /// </summary>
        private void HandleException(string command, Exception exception, IResult result)
        {
            // An AggregateException is replaced by the first exception inside its flattened tree,
            // so the type checks below see the real failure and not the wrapper.
            var originalException = GetOriginalException(exception);

            try
            {
                // Blob storage errors are reported through the result rather than thrown. The only
                // exceptions are timeout and disk-space codes, for which CreateResultErrorCode
                // throws after Success and ErrorMessage have already been set on the result.
                if (originalException is BlobStorageException)
                {
                    var blobStorageException = originalException as BlobStorageException;
                    result.Success = false;
                    result.ErrorMessage = CreateResultErrorMessage(blobStorageException);
                    result.ErrorCode = CreateResultErrorCode(command, blobStorageException);
                    return;
                }
            }
            catch (DataSharingFacadeException)
            {
                throw;
            }
            catch (Exception e)
            {
                this.NewDataSharingFacadeException(command + " failed on " + e.GetType().Name + ": " + e.Message, DataSharingErrorCode.OperationFailed);
            }

            // Argument, disposal, cancellation and facade exceptions are rethrown as they are, so
            // callers can catch the standard .NET types directly.
            if (originalException is ObjectDisposedException || originalException is ArgumentNullException || originalException is ArgumentException || originalException is OperationCanceledException || originalException is DataSharingFacadeException)
            {
                throw originalException;
            }

            if (originalException is TimeoutException)
            {
                // Timeouts get their own error code, ServiceConnectionTimeout, instead of the
                // generic OperationFailed.
                this.NewDataSharingFacadeException(command + " failed on " + originalException.GetType().Name + ": " + originalException.Message, DataSharingErrorCode.ServiceConnectionTimeout);
            }

            if (originalException is NotConnectedException)
            {
                // Translates the session's disconnect reason into a matching user-session error
                // code. A reason not listed maps to UserSessionNotConnected. The OperationFailed
                // start value is always overwritten by the switch.
                var notConnected = originalException as NotConnectedException;
                var dataSharingErrorCode = DataSharingErrorCode.OperationFailed;
                switch (notConnected.DisconnectReason)
                {
                    case DisconnectReason.NotDefined:
                        dataSharingErrorCode = DataSharingErrorCode.UserSessionConnectionNotOpened;
                        break;
                    case DisconnectReason.InvalidAuthenticationToken:
                        dataSharingErrorCode = DataSharingErrorCode.UserSessionContainsInvalidAuthenticationToken;
                        break;
                    case DisconnectReason.SessionExpired:
                        dataSharingErrorCode = DataSharingErrorCode.UserSessionExpired;
                        break;
                    case DisconnectReason.SessionTimedOut:
                        dataSharingErrorCode = DataSharingErrorCode.UserSessionTimedOut;
                        break;
                    case DisconnectReason.ForcedDisconnect:
                        dataSharingErrorCode = DataSharingErrorCode.UserSessionForcedDisconnect;
                        break;
                    case DisconnectReason.NetworkFailure:
                        dataSharingErrorCode = DataSharingErrorCode.UserSessionNetworkFailure;
                        break;
                    case DisconnectReason.ServiceNotAvailable:
                        dataSharingErrorCode = DataSharingErrorCode.UserSessionServiceUnavailable;
                        break;
                    case DisconnectReason.UserIsBlocked:
                        dataSharingErrorCode = DataSharingErrorCode.UserSessionUserIsBlocked;
                        break;
                    case DisconnectReason.InvalidAuthorizationToken:
                        dataSharingErrorCode = DataSharingErrorCode.UserSessionContainsInvalidAuthorizationToken;
                        break;
                    default:
                        dataSharingErrorCode = DataSharingErrorCode.UserSessionNotConnected;
                        break;
                }
                this.NewDataSharingFacadeException(command + " failed on " + originalException.GetType().Name + ": " + originalException.Message, dataSharingErrorCode);
            }

            // Fallback for every other exception type. It is reached only when none of the checks
            // above threw, and it always throws with OperationFailed.
            this.NewDataSharingFacadeException(command + " failed on " + originalException.GetType().Name + ": " + originalException.Message, DataSharingErrorCode.OperationFailed);
        }

        /// <summary>
        /// Uses the error message the service put on the failed query result as it is.
        /// </summary>
        private string CreateResultErrorMessage(DataTransfer.IQueryResult queryResult)
        {
            return queryResult.ErrorResult.ErrorMessage;
        }

        /// <summary>
        /// Joins the exception's message with the messages beneath it, each on a new line prefixed
        /// with "-". For an outer "A" whose inner exception is "B" with inner "C", the result is
        /// "A", "-B", "-C" on three lines.
        /// </summary>
        private string CreateResultErrorMessage(Exception ex)
        {
            var errorMessage = ex.Message;

            // For an AggregateException, only the flattened inner exceptions are listed. Their own
            // InnerException chains are not followed.
            if (ex is AggregateException)
            {
                var aggregate = ex as AggregateException;
                var flatten = aggregate.Flatten();
                foreach (var exception in flatten.InnerExceptions)
                {
                    errorMessage += Environment.NewLine + "-" + exception.Message;
                }
            }
            else
            {
                for (var innerException = ex.InnerException; innerException != null; innerException = innerException.InnerException)
                {
                    errorMessage += Environment.NewLine + "-" + innerException.Message;
                }
            }
            return errorMessage;
        }
        /// <summary>
        /// Every authentication failure maps to the same result code, whatever the exception
        /// carries.
        /// </summary>
        private ResultErrorCode CreateResultErrorCode(AuthenticationException ex)
        {
            return ResultErrorCode.AuthenticationFailed;
        }

        /// <summary>
        /// Maps a blob storage error to a result code that the caller stores on the result. Timeout
        /// and both disk-space codes are instead thrown as facade exceptions with a matching
        /// DataSharingErrorCode. Unlisted codes become OperationFailed.
        /// </summary>
        private ResultErrorCode CreateResultErrorCode(string command, BlobStorageException ex)
        {
            switch (ex.ErrorCode)
            {
                case BlobStorageErrorCode.Ok:
                    {
                        return ResultErrorCode.Ok;
                    }
                case BlobStorageErrorCode.ConnectionTimeout:
                    // The call always throws, so the break after it is never reached and this case
                    // never returns a code.
                    this.NewDataSharingFacadeException(command + " failed on " + ex.GetType().Name + ": " + ex.Message, DataSharingErrorCode.ServiceConnectionTimeout);
                    break;
                case BlobStorageErrorCode.InsufficientClientDiskSpace:
                    this.NewDataSharingFacadeException(command + " failed on " + ex.GetType().Name + ": " + ex.Message, DataSharingErrorCode.InsufficientClientDiskSpace);
                    break;
                case BlobStorageErrorCode.InsufficientServiceDiskSpace:
                    this.NewDataSharingFacadeException(command + " failed on " + ex.GetType().Name + ": " + ex.Message, DataSharingErrorCode.InsufficientServiceDiskSpace);
                    break;
                case BlobStorageErrorCode.NotAuthorized:
                    {
                        return ResultErrorCode.NotAuthorized;
                    }
                case BlobStorageErrorCode.DataBlobDoesNotExist:
                    {
                        return ResultErrorCode.ObjectNotExists;
                    }
                case BlobStorageErrorCode.UploadAccessTimeExpired:
                    {
                        return ResultErrorCode.SharingRuleConflict;
                    }
                case BlobStorageErrorCode.UploadTimeExpired:
                    {
                        return ResultErrorCode.MaximumUploadTimeExceeded;
                    }
                case BlobStorageErrorCode.DownloadTimeExpired:
                    {
                        return ResultErrorCode.MaximumDownloadTimeExceeded;
                    }
                default:
                    {
                        return ResultErrorCode.OperationFailed;
                    }
            }
            return ResultErrorCode.OperationFailed;
        }

        /// <summary>
        /// Maps a service query's numeric error code to a result code or to a thrown facade
        /// exception. Codes in the returning cases are ones the caller can report on the result.
        /// Cases that call NewDataSharingFacadeException throw at once. Cases that only break, and
        /// any code not listed, fall through to the OperationFailed throw at the end.
        /// </summary>
        private ResultErrorCode CreateResultErrorCode(IQueryResult result)
        {
            switch (result.ErrorResult.ErrorCode)
            {
                // OperationFailed has no mapping of its own and ends in the generic throw below
                // the switch.
                case (int)ServiceErrorCode.OperationFailed:
                    break;
                case (int)ServiceErrorCode.ObjectNotExists: //ObjectDoesNotExist
                    {
                        return ResultErrorCode.ObjectNotExists;
                    }
                case (int)ServiceErrorCode.ClientVersionCheckFailed: //InconsistentData
                    this.NewDataSharingFacadeException(result.ErrorResult.ErrorMessage, DataSharingErrorCode.ClientVersionCheckFailed);
                    break;
                // These bare numeric codes have no mapping and end in the generic OperationFailed
                // throw below.
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                    break;
                case (int)ServiceErrorCode.AuthenticationFailed: //AuthenticationFailed
                    {
                        return ResultErrorCode.AuthenticationFailed;
                    }
                case (int)ServiceErrorCode.UserProfileNotExists: //UserProfileDoesNotExist
                    {
                        return ResultErrorCode.UserProfileNotExists;
                    }
                case (int)ServiceErrorCode.EmailAddressIsReserved: //EmailIsReservedByAnotherUser
                    {
                        return ResultErrorCode.EmailAddressIsReserved;
                    }
                case (int)ServiceErrorCode.EmailAddressIsNotValid: //EmailIsNotValid
                    {
                        return ResultErrorCode.EmailAddressIsNotValid;
                    }
                case (int)ServiceErrorCode.AuthenticationTokenExpired: //AuthenticationTokenExpired
                    this.NewDataSharingFacadeException(result.ErrorResult.ErrorMessage, DataSharingErrorCode.AuthenticationTokenExpired);
                    break;
                case (int)ServiceErrorCode.AuthorizationFailed: //UserNotAuthorizedForOperation
                    {
                        return ResultErrorCode.NotAuthorized;
                    }
                // The service's sharing-rule conflict is reported through the same result code as
                // the blob layer's expired upload access time.
                case (int)ServiceErrorCode.SharingRuleConflict: //UploadAccessTimeExpired
                    {
                        return ResultErrorCode.SharingRuleConflict;
                    }
                case 201: //UploadTimeExpired
                    break;
                case (int)ServiceErrorCode.DataIdIsReserved: //DataIdReservedByAnotherUser
                    {
                        return ResultErrorCode.DataIdIsReserved;
                    }
                case (int)ServiceErrorCode.DataVersionIdIsReserved: //DataVersionIdReservedByAnotherUser
                    {
                        return ResultErrorCode.DataVersionIdIsReserved;
                    }
                case (int)ServiceErrorCode.FullDataPacketAlreadyExists: //TheFullDataPacketAlreadyExists
                    {
                        return ResultErrorCode.FullDataPacketAlreadyExists;
                    }
                case (int)ServiceErrorCode.DataChangePacketAlreadyExists: //ADataChangePacketAlreadyExists
                    {
                        return ResultErrorCode.DataChangePacketAlreadyExists;
                    }
                // An expired upload timer is thrown as an exception rather than returned, and it
                // keeps the service's own message.
                case (int)ServiceErrorCode.UploadTimerExpired: //UploadTimerExpired
                    this.NewDataSharingFacadeException(result.ErrorResult.ErrorMessage, DataSharingErrorCode.UploadTimerExpired);
                    break;
                case 207: //ContentNameIsNotValid
                case 208: //InvalidBlobName
                    break;
                case (int)ServiceErrorCode.CompanyIdRequired: //EmailIsNotAssociatedWithCompanyId
                    {
                        return ResultErrorCode.CompanyIdRequired;
                    }
                case (int)ServiceErrorCode.ConcurrencyCheckFailed: //TotalValueOfFileConsistencyCheckErrorsExceedMaximum
                    {
                        return ResultErrorCode.ConcurrencyCheckFailed;
                    }
                case (int)ServiceErrorCode.ConcurrentPropertyUpdate: //TotalValueOfPropertiesUpdatedByAnotherUserExceedMaximum
                    {
                        return ResultErrorCode.ConcurrentPropertyUpdate;
                    }
                case (int)ServiceErrorCode.PreviousVersionCheckFailed: //TotalValueOfFileVersionConflictErrorsExceedMaximum
                    {
                        return ResultErrorCode.PreviousVersionCheckFailed;
                    }
                case (int)ServiceErrorCode.DataIsLockedByAnotherProcess: //TotalValueOfFilesLockedByAnotherProcessExceedMaximum
                    {
                        return ResultErrorCode.DataIsLockedByAnotherProcess;
                    }
                // Argument and length-limit codes are thrown as facade exceptions that carry the
                // service message and a matching error code. None of them are returned on the
                // result.
                case (int)ServiceErrorCode.ArgumentError: //NullOrEmptyCompanyId
                    this.NewDataSharingFacadeException(result.ErrorResult.ErrorMessage, DataSharingErrorCode.ArgumentError);
                    break;
                case (int)ServiceErrorCode.ArgumentValueRequired: //UploadValueRequired
                    this.NewDataSharingFacadeException(result.ErrorResult.ErrorMessage, DataSharingErrorCode.ArgumentValueRequired);
                    break;
                case (int)ServiceErrorCode.MaxStringLengthExceeded: //MaximumLengthOfStringPropertyIsExceeded
                    this.NewDataSharingFacadeException(result.ErrorResult.ErrorMessage, DataSharingErrorCode.MaxStringLengthExceeded);
                    break;
                case (int)ServiceErrorCode.MaxNameLengthExceeded: //MaximumLengthOfDataNameIsExceeded
                    this.NewDataSharingFacadeException(result.ErrorResult.ErrorMessage, DataSharingErrorCode.MaxNameLengthExceeded);
                    break;
                case (int)ServiceErrorCode.MaxDescriptionLengthExceeded: //MaximumLengthOfStringDescriptionIsExceeded
                    this.NewDataSharingFacadeException(result.ErrorResult.ErrorMessage, DataSharingErrorCode.MaxDescriptionLengthExceeded);
                    break;
                case (int)ServiceErrorCode.MaxDataTypeLengthExceeded: //MaximumLengthOfStringDataTypeIsExceeded
                    this.NewDataSharingFacadeException(result.ErrorResult.ErrorMessage, DataSharingErrorCode.MaxDataTypeLengthExceeded);
                    break;
                case (int)ServiceErrorCode.MaxTagKeyLengthExceeded: //MaximumLengthOfTagKeyIsExceeded
                    this.NewDataSharingFacadeException(result.ErrorResult.ErrorMessage, DataSharingErrorCode.MaxTagKeyLengthExceeded);
                    break;
                case (int)ServiceErrorCode.MaxTagValueLengthExceeded: //MaximumLengthOfTagValueIsExceeded
                    this.NewDataSharingFacadeException(result.ErrorResult.ErrorMessage, DataSharingErrorCode.MaxTagValueLengthExceeded);
                    break;
                case (int)ServiceErrorCode.MaxTagsCountExceeded: //MaximumNumberOfTagsExceeded
                    this.NewDataSharingFacadeException(result.ErrorResult.ErrorMessage, DataSharingErrorCode.MaxTagsCountExceeded);
                    break;
                case (int)ServiceErrorCode.MaxPagingTakeCountExceeded: //MaximumValueOfTakeIsExceedMaxTakeCount
                    this.NewDataSharingFacadeException(result.ErrorResult.ErrorMessage, DataSharingErrorCode.MaxPagingTakeCountExceeded);
                    break;
                case (int)ServiceErrorCode.MaxFileNameLengthExceeded: //MaximumValueOfFileNameIsExceedMaxFileNameLength
                    this.NewDataSharingFacadeException(result.ErrorResult.ErrorMessage, DataSharingErrorCode.MaxFileNameLengthExceeded);
                    break;

                // Content baseline validation failures are all returned as result codes, so the
                // caller can report them without an exception.
                case (int)ServiceErrorCode.ContentCheckFailed: //ContentBaselineValidationCheckFailed
                    {
                        return ResultErrorCode.ContentCheckFailed;
                    }
                case (int)ServiceErrorCode.ContentBaselineValueCheckFailed: //ContentBaselineValueValidationCheckFailed
                    {
                        return ResultErrorCode.ContentBaselineValueCheckFailed;
                    }
                case (int)ServiceErrorCode.RequiredContentBaselineKeyNotFound: //ContentBaselineRequiredKeyNotFound
                    {
                        return ResultErrorCode.RequiredContentBaselineKeyNotFound;
                    }
                case (int)ServiceErrorCode.UnknownContentBaselineKeyFound: //ContentBaselineKeyNotFound
                    {
                        return ResultErrorCode.UnknownContentBaselineKeyFound;
                    }
                case (int)ServiceErrorCode.ContentBaselineMaxKeyCountExceeded: //MaximumNumberOfContentBaselineKeysIsExceeded
                    {
                        return ResultErrorCode.ContentBaselineMaxKeyCountExceeded;
                    }
                case (int)ServiceErrorCode.ContentBaselineMaxKeyLengthExceeded: //MaximumKeyLengthOfContentBaselineIsExceeded
                    {
                        return ResultErrorCode.ContentBaselineMaxKeyLengthExceeded;
                    }
                case (int)ServiceErrorCode.ContentBaselineMaxValueLengthExceeded: //MaximumValueLengthOfContentBaselineIsExceeded
                    {
                        return ResultErrorCode.ContentBaselineMaxValueLengthExceeded;
                    }
            }

            // Every code that did not return above ends here and is thrown as OperationFailed with
            // the service's message, so the return below is never reached.
            this.NewDataSharingFacadeException(result.ErrorResult.ErrorMessage, DataSharingErrorCode.OperationFailed);
            return ResultErrorCode.OperationFailed;
        }

        /// <summary>
        /// Returns the exception unchanged unless it is an AggregateException. In that case it
        /// returns the first exception found after flattening nested aggregates, so an aggregate
        /// wrapping an aggregate wrapping a TimeoutException yields the TimeoutException.
        /// </summary>
        private Exception GetOriginalException(Exception ex)
        {
            var original = ex;

            if (ex is AggregateException)
            {
                var exception = ex as AggregateException;
                original = exception.Flatten().InnerException;
            }
            return original;
        }

        /// <summary>
        /// Despite its return type, this always throws the new exception. Callers use it as a
        /// statement, and nothing after a call to it runs.
        /// </summary>
        private DataSharingFacadeException NewDataSharingFacadeException(string message, DataSharingErrorCode errorCode, Exception innerException = null)
        {
            throw new DataSharingFacadeException(message, errorCode, innerException);
        }
    }
}
