using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Tekla.DataSharing.BlobStorage;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.Facade
{
    public sealed partial class DataSharingFacade : FeatureFacadeBase, IFeatureFacade, IAuthentication, IAuthorization,
        IDataExplorer, IDisposable, IDataSharing, ITestApplication
    {
        /// <summary>
        /// Public entry points write a log delimiter first, then hand off to an overload that takes
        /// the command name as its first argument. That name is used as the log label, so keep it
        /// matching the public method name.
        /// </summary>
        public async Task<IDownloadResult> DownloadChangePacketContents(
            Guid downloadId,
            Guid dataId,
            int baselineDataVersionNumber,
            int targetDataVersionNumber,
            string downloadFolder,
            Action<IDownloadContext> packetDownloadedCallback,
            IProgress<TransferProgressInfo> progress,
            CancellationToken cancellationToken,
            Object userObject)
        {
            _logWriter.WriteDelimiter(UserId, SessionId, "DownloadChangePacketContents");
            return await DownloadChangePacketContents(
                "DownloadChangePacketContents", downloadId, dataId, baselineDataVersionNumber,
                targetDataVersionNumber, downloadFolder, packetDownloadedCallback, progress,
                cancellationToken, userObject).ConfigureAwait(false);
        }

        public async Task<IDownloadResult> DownloadChangePacketContents(
            Guid downloadId,
            Guid dataId,
            Guid baselineDataVersionId,
            string downloadFolder,
            Action<IDownloadContext> packetDownloadedCallback,
            IProgress<TransferProgressInfo> progress,
            CancellationToken cancellationToken,
            Object userObject)
        {
            _logWriter.WriteDelimiter(UserId, SessionId, "DownloadChangePacketContents");
            return await DownloadChangePacketContents(
                "DownloadChangePacketContents", downloadId, dataId, baselineDataVersionId,
                downloadFolder, packetDownloadedCallback, progress, cancellationToken,
                userObject).ConfigureAwait(false);
        }

        public async Task<IDownloadResult> DownloadChangePacketContents(
            Guid downloadId,
            Guid dataId,
            int baselineDataVersionNumber,
            string downloadFolder,
            Action<IDownloadContext> packetDownloadedCallback,
            IProgress<TransferProgressInfo> progress,
            CancellationToken cancellationToken,
            Object userObject)
        {
            _logWriter.WriteDelimiter(UserId, SessionId, "DownloadChangePacketContents");
            return await DownloadChangePacketContents(
                "DownloadChangePacketContents", downloadId, dataId, baselineDataVersionNumber,
                downloadFolder, packetDownloadedCallback, progress, cancellationToken,
                userObject).ConfigureAwait(false);
        }

        public async Task<IDownloadResult> DownloadDataPacketContents(
            Guid downloadId,
            Guid dataId,
            int targetDataVersionNumber,
            string downloadFolder,
            Action<IDownloadContext> packetDownloadedCallback,
            IProgress<TransferProgressInfo> progress,
            CancellationToken cancellationToken,
            Object userObject)
        {
            _logWriter.WriteDelimiter(UserId, SessionId, "DownloadDataPacketContents");
            return await DownloadDataPacketContents(
                "DownloadDataPacketContents", downloadId, dataId, targetDataVersionNumber,
                downloadFolder, packetDownloadedCallback, progress, cancellationToken,
                userObject).ConfigureAwait(false);
        }

        public async Task<IDownloadResult> DownloadDataPacketContents(
            Guid downloadId,
            Guid dataId,
            Guid targetDataVersionId,
            string downloadFolder,
            Action<IDownloadContext> packetDownloadedCallback,
            IProgress<TransferProgressInfo> progress,
            CancellationToken cancellationToken,
            Object userObject)
        {
            _logWriter.WriteDelimiter(UserId, SessionId, "DownloadDataPacketContents");
            return await DownloadDataPacketContents(
                "DownloadDataPacketContents", downloadId, dataId, targetDataVersionId,
                downloadFolder, packetDownloadedCallback, progress, cancellationToken,
                userObject).ConfigureAwait(false);
        }

        public async Task<IDownloadResult> DownloadDataPacketContents(
            Guid downloadId,
            Guid dataId,
            string downloadFolder,
            Action<IDownloadContext> packetDownloadedCallback,
            IProgress<TransferProgressInfo> progress,
            CancellationToken cancellationToken,
            Object userObject)
        {
            _logWriter.WriteDelimiter(UserId, SessionId, "DownloadDataPacketContents");
            return await DownloadDataPacketContents(
                "DownloadDataPacketContents", downloadId, dataId,
                downloadFolder, packetDownloadedCallback, progress, cancellationToken,
                userObject).ConfigureAwait(false);
        }

        public async Task<IResult> SubscribeDataVersionEvents(Guid dataId,
            Action<IDataVersionNotification> dataVersionEventCallback)
        {
            _logWriter.WriteDelimiter(UserId, SessionId, "SubscribeDataVersionEvents");
            // Only one data id is tracked for version-event subscriptions at a time. Guid.Empty
            // means none is active. Subscribing again to the same id returns a successful Result
            // right away and keeps the existing callback, so a new dataVersionEventCallback passed
            // here is ignored. Passing Guid.Empty while nothing is subscribed also ends up here
            // and does nothing.
            if (_eventSubscriptionDataId == dataId)
            {
                _logWriter.WriteEvent(UserId, SessionId, Guid.Empty,
                    String.Format("Event subscription for the data {0} already exists.", dataId), LogEventLevel.Information);
                return new Result();
            }
            else if(_eventSubscriptionDataId != Guid.Empty)
            {
                await UnsubscribeDataVersionEvents("UnsubscribeDataVersionEvents",
                    _eventSubscriptionDataId).ConfigureAwait(false);
            }
            return await SubscribeDataVersionEvents("SubscribeDataVersionEvents", dataId,
                dataVersionEventCallback).ConfigureAwait(false);
        }

        public async Task<IResult> UnsubscribeDataVersionEvents(Guid dataId)
        {
            _logWriter.WriteDelimiter(UserId, SessionId, "UnsubscribeDataVersionEvents");
            // Asking to unsubscribe from an id that is not the current subscription is treated as
            // a no-op and still returns a successful Result, so callers cannot tell it apart from
            // a real unsubscribe by the result alone.
            if (_eventSubscriptionDataId != dataId)
            {
                _logWriter.WriteEvent(UserId, SessionId, Guid.Empty,
                    String.Format("No event subscriptions for the data {0} exist.", dataId), LogEventLevel.Information);
                return new Result();
            }
            return await UnsubscribeDataVersionEvents("UnsubscribeDataVersionEvents", dataId).ConfigureAwait(false);            
        }

        public async Task<IStartTestResult> StartTest(Guid testId, string testName, 
            TimeSpan testDuration, TimeSpan testSleep)
        {
            _logWriter.WriteDelimiter(UserId, SessionId, "StartTest");
            return await StartTest(testId, testName, testDuration, 
                testSleep).ConfigureAwait(false);
        }

        /// <summary>
        /// Uploads one full data packet built from inputPath as a new version of data, optionally
        /// under a data lock. Failures, cancellation and authorization errors are reported through
        /// the returned IUploadResult and never thrown. Unlike the download paths there is no
        /// authorization retry: one AuthorizationFailedException ends the upload as failed.
        /// </summary>
        public async Task<IUploadResult> UploadDataPacketContents(
            string command,
            Guid uploadId,
            IData data,
            IDataVersion dataVersion,
            bool useDataLocking,
            string inputPath,
            IDictionary<string, string> newContentBaselines,
            IProgress<TransferProgressInfo> progress,
            CancellationToken cancellationToken,
            Object userObject)
        {
            var uploadResult = new UploadResult();
            // This is declared outside the try so the finally block can dispose it. It stays null
            // if the failure happens before the client is created, which is why the
            // null-conditional dispose is needed.
            IBlobStorage blobStorage = null;
            try
            {
                _logWriter.WriteCommand(UserId, command, new
                {
                    SessionId = SessionId,
                    UploadId = uploadId,
                    DataId = data.Id,
                    VersionId = dataVersion.Id,
                    InputPath = inputPath,
                });

                var authenticationConnector = new AuthenticationConnector(
                    uploadId, SessionId, _logWriter, _session, this.ConnectionUrl);
                blobStorage = new BlobStorageFactory().CreateBlobStorageClient(
                    data.BlobStorage, authenticationConnector);

                var fullDataPacket = new FullDataPacket(data);
                // This defines the packet contents from inputPath against dataVersion.Number. It
                // must run before the UploadSet is built, because the set reads the packet's
                // changes.
                fullDataPacket.DefineChanges(inputPath, false, dataVersion.Number);
                using (var uploadSet = new UploadSet(blobStorage, fullDataPacket, newContentBaselines,
                    transferProgressCallback: new DataSharingProgress(blobStorage, data.BlobStorage.CurrentLimit, progress)))
                {
                    // Preparation has to finish before the server call. Commit is passed as a
                    // delegate so that it runs only at the point the server-side upload chooses to
                    // call it, inside the lock window when locking is used.
                    await uploadSet.PrepareUploadAsync(cancellationToken).ConfigureAwait(false);
                    await CallDataSharingServerWithUploadSet(
                        dataVersion.Kind,
                        data,
                        dataVersion,
                        uploadSet,
                        useDataLocking,
                        fullDataPacket,
                        () => uploadSet.CommitUploadAsync(cancellationToken),
                        uploadId,
                        userObject).ConfigureAwait(false);
                }
                _logWriter.WriteEvent(UserId, SessionId, uploadId, "Upload completed.", LogEventLevel.Information);
                uploadResult.RegisterCompletion();
            }
            catch (AuthorizationFailedException afException)
            {
                _logWriter.WriteEvent(UserId, SessionId, uploadId, "Authorization failed, please refresh your token.", LogEventLevel.Warning);
                uploadResult.RegisterFailure("Upload was not authorized, please refresh your token.");
            }
            catch (OperationCanceledException ocEx)
            {
                var dataSharingException = new DataSharingException(DataSharingResh.GetString("DSF_Agent_ExecutionInterruptedWithUndefinedCause"), ocEx);
                var errorResolution = ExceptionResolutionMapper.FindResolution(dataSharingException);
                _logWriter.WriteError(UserId, SessionId, uploadId, errorResolution.Message, dataSharingException);
                uploadResult.RegisterCancellation();
            }
            catch (Exception ex)
            {
                var errorResolution = ExceptionResolutionMapper.FindResolution(ex);
                _logWriter.WriteError(UserId, SessionId, uploadId, errorResolution.Message, ex);
                uploadResult.RegisterFailure(errorResolution);
            }
            finally
            {
                // Runs on every path, including after a cancellation or failure was registered.
                // Disposing the blob client here ends its life with the operation, so it must not
                // be reused after this method returns.
                _logWriter.WriteEvent(UserId, SessionId, uploadId, "Task completed and cleanup is done.", LogEventLevel.Information);
                ((IDisposable)blobStorage)?.Dispose();
            }

            return uploadResult;
        }

        /// <summary>
        /// Sends the upload to the server for the data kind. Only Model and Drawing are accepted,
        /// and any other kind throws ArgumentException. When locking is on, the lock is held for
        /// the whole server call and released afterwards, even if that call throws.
        /// </summary>
        private async Task CallDataSharingServerWithUploadSet(
            Kind dataKind, IData data, IDataVersion dataVersion, IUploadSet uploadSet,
            bool useDataLocking, IFullDataPacket fullDataPacket, Func<Task> notifyCommit,
            Guid uploadId, Object userObject)
        {
            if (useDataLocking)
            {
                // The lock is acquired outside the try. If acquiring fails, the method throws
                // before the finally is entered, so no release is attempted for a lock that was
                // never held.
                var acquireResult = await AcquireLock(dataVersion).ConfigureAwait(false);
                if (!acquireResult.IsSuccessful)
                {
                    // Messages[0] is read on both the failure and the success path, so an acquire
                    // result is expected to carry at least one message.
                    var exception = new DataSharingException(acquireResult.Messages[0].ToString());
                    var errorResolution = ExceptionResolutionMapper.FindResolution(exception);
                    _logWriter.WriteEvent(UserId, SessionId, uploadId, errorResolution.Resolution);
                    throw exception;
                }

                _logWriter.WriteEvent(UserId, SessionId, uploadId, acquireResult.Messages[0].ToString());
            }

            try
            {
                switch (dataKind)
                {
                    case Kind.Model:
                        await UploadModelData(data, dataVersion, uploadSet.FullDataPacket, notifyCommit).ConfigureAwait(false);
                        break;
                    case Kind.Drawing:
                        await UploadDrawingData(data, dataVersion, uploadSet.FullDataPacket, notifyCommit).ConfigureAwait(false);
                        break;
                    default:
                        throw new ArgumentException(DataSharingResh.GetString("DSF_Agent_UnsupportedDataKind"));
                }
            }
            finally
            {
                // Releasing in finally means a failed upload still frees the lock. If the release
                // itself fails, the DataSharingException thrown here replaces any exception
                // already propagating from the upload, so the caller sees the release error
                // instead.
                if (useDataLocking)
                {
                    var releaseResult = await ReleaseLock(dataVersion).ConfigureAwait(false);
                    if (!releaseResult.IsSuccessful)
                    {
                        throw new DataSharingException(releaseResult.Messages[0].ToString());
                    }
                    else
                    {
                        _logWriter.WriteEvent(UserId, SessionId, uploadId, releaseResult.Messages[0].ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Downloads a full or incremental (APDs) model version into downloadFolder. After one
        /// AuthorizationFailedException it makes exactly one more attempt, and every attempt starts
        /// over from fetching the model metadata. The outcome is always returned in the result and
        /// never thrown.
        /// </summary>
        private async Task<IDownloadResult> DownloadModelData(
            IData data,
            IDataVersion dataVersion,
            IFullDataPacketDefinition fullDataPacketDefinition,
            string downloadFolder,
            DownloadContext downloadContext,
            IProgress<TransferProgressInfo> progress,
            CancellationToken cancellationToken)
        {
            var downloadResult = new DownloadResult();
            // The loop condition allows at most two passes. The counter is incremented at the
            // start of each attempt, giving 1 on the first pass and 2 on the retry. Success,
            // cancellation, general errors and a second authorization failure all leave the loop
            // with break.
            int authorizationRetryCount = 0;
            // In spite of its name, this flag records that the one allowed retry has already been
            // used. When it is set, the next authorization failure is final.
            bool firstAuthorizationTry = false;
            do
            {
                // Both are recreated on every attempt and disposed in that attempt's finally, so a
                // retry never reuses a client that was built with the rejected token.
                DownloadSet downloadSet = null;
                IBlobStorage blobStorage = null;
                try
                {
                    authorizationRetryCount++;
                    DataExplorer.ModelData modelData = null;
                    // Full asks for the target version alone. APDs asks for the changes from
                    // downloadContext.BaselineDataVersionId to the target, so the baseline has to
                    // be set on the context before this method is called.
                    switch (fullDataPacketDefinition.Kind)
                    {
                        case ChangeKind.Full:
                            {
                                modelData =
                                    await this.DownloadModelData(data.Id.ToString(), dataVersion.Id.ToString(), false).ConfigureAwait(false);
                                break;
                            }
                        case ChangeKind.APDs:
                            {
                                modelData =
                                    await
                                        this.DownloadModelData(data.Id.ToString(),
                                            downloadContext.BaselineDataVersionId.ToString(), dataVersion.Id.ToString(),
                                            false).ConfigureAwait(false);
                                break;
                            }
                    }

                    // The context is updated before the transfer starts, so callbacks that receive
                    // downloadContext during the download already see the blob id and storage
                    // information for this attempt.
                    downloadContext.BlobId = modelData.BlobId;
                    downloadContext.HasAttachments = modelData.HasAttachments;
                    downloadContext.BlobStorageInformation = new DataSharingSubscriptionInformation()
                    {
                        BlobStorageInformation = modelData.BlobStorageInformation,
                    };

                    var authenticationConnector = new AuthenticationConnector(
                        downloadContext.DownloadId, 
                        downloadContext.SessionId, 
                        _logWriter, 
                        _session,
                        ConnectionUrl);

                    IBlobClientProvider blobClientProvider;
                    // When content rules exist, the client is bound to the storage of the first
                    // rule. With no rules, the default storage in BlobStorageInformation is used.
                    if (modelData.ContentRules.Length > 0)
                    {
                        blobClientProvider = new BlobStorageFactory().CreateBlobStorageClient(
                            modelData.BlobStorageInformation, modelData.ContentRules[0].StorageId,
                            authenticationConnector);
                    }
                    else
                    {
                        blobClientProvider = new BlobStorageFactory().CreateBlobStorageClient(
                            modelData.BlobStorageInformation, authenticationConnector);
                    }

                    downloadSet = new DownloadSet(blobClientProvider, modelData.ContentRules,
                        modelData.BlobStorageInformation.CurrentLimit,
                        updatedCallback: downloadContext,
                        transferProgressCallback: new DataSharingProgress(
                            blobClientProvider,  modelData.BlobStorageInformation.CurrentLimit,
                            downloadContext, dataVersion.Size, progress),
                        userObject: downloadContext);
                    // This is assigned only after the DownloadSet has been built. If construction
                    // throws, the finally block does not dispose this client.
                    blobStorage = blobClientProvider as IBlobStorage;
                    await
                        downloadSet.DownloadAsCreateOrUpdate(downloadFolder, cancellationToken)
                            .ConfigureAwait(false);

                    // ChangeKindReceived is set only after DownloadAsCreateOrUpdate has completed,
                    // so a cancelled or failed download leaves it unchanged on the context.
                    switch (fullDataPacketDefinition.Kind)
                    {
                        case ChangeKind.APDs:
                            downloadContext.ChangeKindReceived = ChangeKind.APDs;
                            break;
                        case ChangeKind.Full:
                            downloadContext.ChangeKindReceived = ChangeKind.Full;
                            break;
                    }

                    _logWriter.WriteEvent(UserId,
                        downloadContext.SessionId,
                        downloadContext.DownloadId,
                        "Download succeeded.", LogEventLevel.Information);
                    downloadResult.RegisterCompletion();
                    // The attempt is marked completed before HasAttachments is copied across. Both
                    // happen before the break, so the result is whole when it is returned.
                    downloadResult.HasAttachments = modelData.HasAttachments;
                    break;
                }
                catch (AuthorizationFailedException)
                {
                    _logWriter.WriteEvent(UserId,
                        downloadContext.SessionId,
                        downloadContext.DownloadId,
                        "Authorization failed, please refresh your token.", LogEventLevel.Warning);

                    // The first authorization failure marks the result as retrying and falls
                    // through to the loop condition, which allows the second attempt. Keep the
                    // break in the else branch: without it, the loop condition alone still ends
                    // after two attempts, but the order of statuses registered could change.
                    if (!firstAuthorizationTry)
                    {
                        _logWriter.WriteEvent(UserId,
                            downloadContext.SessionId,
                            downloadContext.DownloadId,
                             "Trying again with new token");
                        downloadResult.RegisterRetrying();
                        firstAuthorizationTry = true;
                    }
                    else
                    {
                        downloadResult.RegisterFailure("Download was not authorized, please refresh your token.");
                        break;
                    }
                }
                catch (OperationCanceledException opCanceledException)
                {
                    var dataSharingException = new DataSharingException(DataSharingResh.GetString("DSF_Agent_ExecutionInterruptedWithUndefinedCause"), opCanceledException);
                    var errorResolution = ExceptionResolutionMapper.FindResolution(dataSharingException);
                    _logWriter.WriteError(UserId, downloadContext.SessionId,
                        downloadContext.DownloadId, errorResolution.Message,
                        dataSharingException);
                    downloadResult.RegisterCancellation();
                    break;
                }
                catch (Exception ex)
                {
                    var errorResolution =
                        ExceptionResolutionMapper.FindResolution(ex);
                    _logWriter.WriteError(UserId, downloadContext.SessionId, downloadContext.DownloadId, errorResolution.Message, ex);
                    downloadResult.RegisterFailure(errorResolution);
                    break;
                }
                finally
                {
                    ((IDisposable)downloadSet)?.Dispose();
                    ((IDisposable)blobStorage)?.Dispose();
                }
            } while (authorizationRetryCount < 2);
            return downloadResult;
        }

        /// <summary>
        /// The drawing version of DownloadModelData follows the same rules: at most two attempts
        /// with one authorization retry, per-attempt clients that are disposed in finally, and
        /// outcomes returned and never thrown. The model and drawing paths need to change together.
        /// </summary>
        private async Task<IDownloadResult> DownloadDrawingData(
            IData data,
            IDataVersion dataVersion,
            IFullDataPacketDefinition fullDataPacketDefinition,
            string downloadFolder,
            DownloadContext downloadContext,
            IProgress<TransferProgressInfo> progress,
            CancellationToken cancellationToken)
        {
            var downloadResult = new DownloadResult();
            int authorizationRetryCount = 0;
            // Set once the single authorization retry has been used. A second failure then ends
            // the loop as a failure.
            bool firstAuthorizationTry = false;
            do
            {
                DownloadSet downloadSet = null;
                IBlobStorage blobStorage = null;
                try
                {
                    authorizationRetryCount++;
                    DataExplorer.DrawingData drawingData = null;
                    switch (fullDataPacketDefinition.Kind)
                    {
                        case ChangeKind.Full:
                            {
                                drawingData =
                                    await
                                        this.DownloadDrawingData(data.Id.ToString(), dataVersion.Id.ToString(), false)
                                            .ConfigureAwait(false);
                                break;
                            }
                        // APDs downloads the changes from downloadContext.BaselineDataVersionId to
                        // this version, so the caller must set the baseline on the context first.
                        case ChangeKind.APDs:
                            {
                                drawingData =
                                    await
                                        this.DownloadDrawingData(data.Id.ToString(),
                                            downloadContext.BaselineDataVersionId.ToString(), dataVersion.Id.ToString(),
                                            false).ConfigureAwait(false);
                                break;
                            }
                    }

                    downloadContext.BlobId = drawingData.BlobId;
                    downloadContext.HasAttachments = drawingData.HasAttachments;
                    downloadContext.BlobStorageInformation = new DataSharingSubscriptionInformation()
                    {
                        BlobStorageInformation = drawingData.BlobStorageInformation,
                    };

                    var authenticationConnector = new AuthenticationConnector(
                        downloadContext.DownloadId,
                        downloadContext.SessionId,
                        _logWriter,
                        _session,
                        ConnectionUrl);

                    IBlobClientProvider blobClientProvider;
                    // A non-empty rule list selects the storage of the first rule. An empty list
                    // falls back to the default storage information.
                    if (drawingData.ContentRules.Length > 0)
                    {
                        blobClientProvider = new BlobStorageFactory().CreateBlobStorageClient(
                            drawingData.BlobStorageInformation, drawingData.ContentRules[0].StorageId,
                            authenticationConnector);
                    }
                    else
                    {
                        blobClientProvider = new BlobStorageFactory().CreateBlobStorageClient(
                            drawingData.BlobStorageInformation, authenticationConnector);
                    }

                    downloadSet = new DownloadSet(blobClientProvider, drawingData.ContentRules,
                        drawingData.BlobStorageInformation.CurrentLimit,
                        userObject: downloadContext,
                        updatedCallback: downloadContext,
                        transferProgressCallback: new DataSharingProgress(
                            blobClientProvider, drawingData.BlobStorageInformation.CurrentLimit,
                            downloadContext, dataVersion.Size, progress));
                    blobStorage = blobClientProvider as IBlobStorage;
                    await downloadSet.DownloadAsCreateOrUpdate(
                        downloadFolder,
                        cancellationToken).ConfigureAwait(false);

                    // This is recorded only after a completed transfer, so a failed or cancelled
                    // attempt does not change ChangeKindReceived.
                    switch (fullDataPacketDefinition.Kind)
                    {
                        case ChangeKind.APDs:
                            downloadContext.ChangeKindReceived = ChangeKind.APDs;
                            break;
                        case ChangeKind.Full:
                            downloadContext.ChangeKindReceived = ChangeKind.Full;
                            break;
                    }

                    _logWriter.WriteEvent(downloadContext.UserId,
                        downloadContext.SessionId,
                        downloadContext.DownloadId,
                        "Download succeeded.", LogEventLevel.Information);
                    downloadResult.RegisterCompletion();
                    downloadResult.HasAttachments = drawingData.HasAttachments;
                    break;
                }
                catch (AuthorizationFailedException)
                {
                    _logWriter.WriteEvent(downloadContext.UserId,
                        downloadContext.SessionId,
                        downloadContext.DownloadId,
                        "Authorization failed, please refresh your token.", LogEventLevel.Warning);

                    // The first authorization failure registers a retry and continues the loop.
                    // The second registers a failure and breaks.
                    if (!firstAuthorizationTry)
                    {
                        _logWriter.WriteEvent(downloadContext.UserId,
                            downloadContext.SessionId,
                            downloadContext.DownloadId,
                            "Trying again with new token");
                        downloadResult.RegisterRetrying();
                        firstAuthorizationTry = true;
                    }
                    else
                    {
                        downloadResult.RegisterFailure("Download was not authorized, please refresh your token.");
                        break;
                    }
                }
                catch (OperationCanceledException opCanceledException)
                {
                    var dataSharingException = new DataSharingException(
                        DataSharingResh.GetString("DSF_Agent_ExecutionInterruptedWithUndefinedCause"), opCanceledException);
                    var errorResolution = ExceptionResolutionMapper.FindResolution(dataSharingException);
                    _logWriter.WriteError(UserId, downloadContext.SessionId,
                        downloadContext.DownloadId, errorResolution.Message,
                        dataSharingException);
                    downloadResult.RegisterCancellation();
                    break;
                }
                catch (Exception ex)
                {
                    var errorResolution =
                        ExceptionResolutionMapper.FindResolution(ex);
                    _logWriter.WriteError(downloadContext.UserId, downloadContext.SessionId,
                        downloadContext.DownloadId, errorResolution.Message, ex);
                    downloadResult.RegisterFailure(errorResolution);
                    break;
                }
                finally
                {
                    ((IDisposable)downloadSet)?.Dispose();
                    ((IDisposable)blobStorage)?.Dispose();
                }
            } while (authorizationRetryCount < 2);
            return downloadResult;
        }
    }
}
