using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Tekla.DataSharing.BlobStorage;
using Tekla.DataSharing.ContractBase;
using Tekla.DataSharing.DataTransfer;
using Tekla.DataSharing.DataTransfer.Commands;
using Tekla.DataSharing.DataTransfer.CommandsOut;
using Tekla.DataSharing.DataTransfer.Definitions;
using Tekla.DataSharing.DataTransfer.Definitions.Messages;
using Tekla.DataSharing.DataTransfer.Queries;
using Tekla.DataSharing.DataTransfer.QueriesOut;
using Tekla.Technology.Messaging;
using Query = Tekla.DataSharing.DataTransfer.Query;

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
            var requestMessageId = Session.CreateGuid();

            var changesQuery = new ListChangesForDataQuery(Session.LastSessionInfo, requestMessageId)
            {
                DataId = dataId,
                BaselineDataVersionNumber = baselineDataVersionNumber
            };

            var useBlobStorageOverMessaging = new UseBlobStorageOverMessaging(Session.LastSessionInfo);
            var getAccessTokenQuery = new GetBlobAccessTokenQuery(Session.LastSessionInfo, requestMessageId)
            {
                DownloadId = downloadId,
                AccessLevel = AccessLevel.Downloader,
                TimeoutMinutes = IDataSharingExtension.AccessTokenExpirationMinutes
            };

            var timeoutSeconds = GetQueryTimeoutSeconds(command);
            // The access token is requested before the change list, so a missing blob URI fails
            // the download before any change data is fetched.
            var getAccessTokenQueryResult = await SendQuery<GetBlobAccessTokenQueryResult>(getAccessTokenQuery, timeoutSeconds);
            // A null token or URI means neither blob access nor the download set can be built, so
            // this is treated as a configuration fault for the whole download.
            if (getAccessTokenQueryResult.AccessToken == null
                || getAccessTokenQueryResult.AccessToken.BlobAccessUri == null)
                throw new ConfigurationException(command, string.Format("GetBlobAccessTokenQueryResult.AccessToken.BlobAccessUri not found, blob access unavailable for downloadId {0}", downloadId));

            var blobDownloadDataAccess = new BlobDownloadDataAccess(getAccessTokenQueryResult.AccessToken.BlobAccessUri);
            // The transfer function is picked once here: direct blob storage when the switch is
            // enabled, otherwise packets travel over messaging through this facade. The blob
            // access object is created either way, so the token check above always applies.
            var downloadSet = new DownloadSet(
                GetClientName(),
                UserId,
                requestMessageId,
                downloadFolder,
                packetDownloadedCallback,
                useBlobStorageOverMessaging.IsEnabled
                    ? BlobDownloadDataAccess.BlobStorageDownloadFunc(blobDownloadDataAccess)
                    : BlobDownloadDataAccess.MessagingDownloadFunc(this),
                BlobDownloadDataAccess.SetupPacketForDownload,
                BlobDownloadDataAccess.CompleteDownload);

            var changesQueryResult = await SendQuery<ListChangesForDataQueryResult>(changesQuery, timeoutSeconds);
            downloadSet.DisplayDataName = changesQueryResult.DataName;
            // Only packets named by change commands are added, so an empty change list yields no
            // change packets.
            foreach (var command1 in changesQueryResult.ChangeCommands) // no need to download a packet that doesn't exist
                downloadSet.DataPackets.Add(new DataPacket { Id = command1.DataPacketId});
            downloadSet.DataContentSynchronizationDisabled = changesQueryResult.DataContentSynchronizationDisabled;

            // When content synchronization is disabled, no data content packet is ever added, even
            // for the latest version.
            if (!downloadSet.DataContentSynchronizationDisabled)
            {
                downloadSet.EnsureDataContentPacket();
                // The full content packet is only worth fetching when the listed changes reach the
                // latest available version; otherwise only the change packets are downloaded.
                if (changesQueryResult.IsLatestAvailableDataVersion)
                    downloadSet.DataPackets.Add(downloadSet.DataContentPacket);
            }
            // Folders are set after every packet has been added, so each packet, including the
            // content packet, gets its folder.
            downloadSet.SetDownloadFolders();

            var result = await Session.Download(downloadSet, CreateLogWriter(Session.ProcessId), progress, userObject, cancellationToken);
            return result;
        }

        #endregion

        #region IAuthorization implementation

        private async Task<IUserAccessResult> GrantDataAccess(
            string command,
            Guid dataId,
            IUserReference userReference,
            AccessLevel accessLevel,
            CancellationToken cancellationToken)
        {
            var commandOut = new GrantDataAccessCommand(Session.LastSessionInfo)
            {
                DataId = dataId,
                UserReference = new UserReferenceCommandValue(userReference),
                AccessLevel = accessLevel
            };

            var queryOut = new GetDataAccessLevelQuery(Session.LastSessionInfo)
            {
                DataId = dataId,
                UserReference = new UserReferenceCommandValue(userReference)
            };

            // Each access change sends a command and then queries the access level, so the caller
            // gets the level as the server reports it after the change, not an echo of the
            // request.
            var timeoutSeconds = GetQueryTimeoutSeconds(command);
            await SendCommand(commandOut);
            return await SendQuery<GetDataAccessLevelQueryResult>(queryOut, timeoutSeconds);
        }

        private async Task<IUserAccessResult> DenyDataAccess(
            string command,
            Guid dataId,
            IUserReference userReference,
            CancellationToken cancellationToken)
        {
            var commandOut = new DenyDataAccessCommand(Session.LastSessionInfo)
            {
                DataId = dataId,
                UserReference = new UserReferenceCommandValue(userReference)
            };

            var queryOut = new GetDataAccessLevelQuery(Session.LastSessionInfo)
            {
                DataId = dataId,
                UserReference = new UserReferenceCommandValue(userReference)
            };

            var timeoutSeconds = GetQueryTimeoutSeconds(command);
            // The command is awaited before the query so the query cannot be answered with the
            // level from before the deny.
            await SendCommand(commandOut);
            return await SendQuery<GetDataAccessLevelQueryResult>(queryOut, timeoutSeconds);
        }

        private async Task<IUserAccessResult> RevokeDataAccess(
            string command,
            Guid dataId,
            IUserReference userReference,
            CancellationToken cancellationToken)
        {
            var commandOut = new RevokeDataAccessCommand(Session.LastSessionInfo)
            {
                DataId = dataId,
                UserReference = new UserReferenceCommandValue(userReference)
            };

            var queryOut = new GetDataAccessLevelQuery(Session.LastSessionInfo)
            {
                DataId = dataId,
                UserReference = new UserReferenceCommandValue(userReference)
            };

            var timeoutSeconds = GetQueryTimeoutSeconds(command);
            // The command is awaited before the query so the query cannot be answered with the
            // level from before the revoke.
            await SendCommand(commandOut);
            return await SendQuery<GetDataAccessLevelQueryResult>(queryOut, timeoutSeconds);
        }

        private async Task<IUserAccessListResult> ListDataUsers(
            string command,
            Guid dataId,
            int skip,
            int take,
            CancellationToken cancellationToken)
        {
            var queryOut = new ListDataAccessUsersQuery(Session.LastSessionInfo)
            {
                DataId = dataId,
                Skip = skip,
                Take = take
            };

            var timeoutSeconds = GetQueryTimeoutSeconds(command);
            // Skip and take are passed through unchecked; paging limits are left to the server.
            return await SendListQuery<ListDataAccessUsersQueryResult>(queryOut, timeoutSeconds, cancellationToken);
        }

        private async Task<IUserAccessResult> GetDataAccessLevel(
            string command,
            Guid dataId,
            IUserReference userReference,
            CancellationToken cancellationToken)
        {
            var queryOut = new GetDataAccessLevelQuery(Session.LastSessionInfo)
            {
                DataId = dataId,
                UserReference = userReference != null
                    ? new UserReferenceCommandValue(userReference)
                    : null
            };

            var timeoutSeconds = GetQueryTimeoutSeconds(command);
            return await SendQuery<GetDataAccessLevelQueryResult>(queryOut, timeoutSeconds);
        }

        #endregion

        #region IDataExplorer implementation

        private async Task<IResult> SubscribeDataVersionEvents(string command, Guid dataId, Action<IDataVersionNotification> dataVersionEventCallback)
        {
            var commandOut = new SubscribeDataEventsCommand(Session.LastSessionInfo)
            {
                DataId = dataId
            };

            var timeoutSeconds = GetQueryTimeoutSeconds(command);
            // The callback and polling stay untouched when the subscribe command fails, so a
            // failed subscribe leaves no half-set state.
            var queryResult = await SendCommand(commandOut, timeoutSeconds);
            if (!queryResult.Success)
                return queryResult;

            // The callback to use when there is a new DataEventChannel message to handle.
            _dataVersionEventCallback = dataVersionEventCallback;

            // Polling starts only after a successful subscribe, because events arrive through
            // polling.
            Session.ChangeEventPollingTime(EventsPollingTimeSeconds);
            return queryResult;
        }

        private async Task<IResult> UnsubscribeDataVersionEvents(string command, Guid dataId)
        {
            // This is sampled before unsubscribing so polling is only stopped on the change from
            // some subscriptions to none, not on every unsubscribe while the list is already
            // empty.
            var anySubscribed = Session.RegisteredDataIds.Any();

            var commandOut = new UnsubscribeDataEventsCommand(Session.LastSessionInfo)
            {
                DataId = dataId
            };

            var timeoutSeconds = GetQueryTimeoutSeconds(command);
            var queryResult = await SendCommand(commandOut, timeoutSeconds);
            if (!queryResult.Success)
                return queryResult;

            if (anySubscribed && !Session.RegisteredDataIds.Any())
            {
                // Disable the DataEventChannel data polling functionality in
                // Tekla.Technology.Messaging.Session, because there are no more
                // data subscriptions.
                Session.ChangeEventPollingTime(TimeSpan.Zero);
            }

            return queryResult;
        }

        /// <summary>
        /// Polling exceptions are logged and swallowed so one failed poll does not stop later
        /// polls.
        /// </summary>
        private async Task OnEventsPollingTime()
        {
            try
            {
                await Session.ListNewEvents();
            }
            catch (Exception ex)
            {
                OnEventsPollingException(ex);
            }
        }

        private async Task OnDataEventChannelMessage(IMessage message)
        {
            if (message is DataEventChannelBroadcast)
            {
                var dataVersionEvent = message as DataEventChannelBroadcast;
                await AggregateEvents(dataVersionEvent);
            }
        }

        private void OnDataVersionNotification(Guid messageId, IDataVersionNotification dataVersionNotification)
        {
            try
            {
                // Notifications with no callback or no payload are dropped quietly.
                if (_dataVersionEventCallback != null && dataVersionNotification != null)
                {
                    _logWriter.WriteEvent(UserId, SessionId, messageId, string.Format("Calling event callback: Data {0}, {1}", dataVersionNotification.DataId, dataVersionNotification.EventType), LogEventLevel.Information);
                    // The user callback runs on a pool thread so slow user code does not hold up
                    // event handling. Its exceptions fall outside the catch below and are not
                    // logged here.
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
            _logWriter.WriteLogException(UserId, SessionId, Guid.Empty, "ListNewEvents", ex);
        }

        #endregion

        #region ITestApplication implementation

        /// <summary>Start the test.</summary>
        /// <returns>
        /// Information of the test.
        /// </returns>
        private async Task<IStartTestResult> StartTest(Guid testId, string testName, TimeSpan testDuration, TimeSpan testSleep)
        {
            var query = new StartTestQuery(Session.LastSessionInfo)
            {
                TestId = testId,
                TestName = testName,
                TestDuration = testDuration,
                TestSleep = testSleep
            };

            return await SendQuery<StartTestQueryResult>(query, 20);
        }

        #endregion

        #region Methods

        /// <summary>One-way message, no return value expected.</summary>
        private async Task SendQueryAsOneWayMessage(Query query)
        {
            await Session.Send(query);
        }

        /// <summary>
        /// A timeout of zero means send with no timeout. The result is default(T) when the reply is
        /// missing or of another type, so callers can get null.
        /// </summary>
        private async Task<T> SendQuery<T>(Query query, int timeoutSeconds) where T : IQueryResult
        {
            if (timeoutSeconds == 0)
            {
                await Session.Send(query);
            }
            else
            {
                await Session.Send(query, TimeSpan.FromSeconds(timeoutSeconds));
            }

            T result = default(T);
            if (query.MessageResult is T)
            {
                result = (T)query.MessageResult;
            }

            return result;
        }

        /// <summary>
        /// The cancellation token only reaches the send when a timeout is given; with zero seconds
        /// the send cannot be cancelled.
        /// </summary>
        private async Task<T> SendListQuery<T>(IListQuery query, int timeoutSeconds, CancellationToken cancellationToken = default(CancellationToken)) where T : IListQueryResult
        {
            if (timeoutSeconds == 0)
            {
                await Session.Send(query);
            }
            else
            {
                await Session.Send(query, TimeSpan.FromSeconds(timeoutSeconds), cancellationToken);
            }

            T result = default(T);
            if (query.MessageResult is T)
            {
                result = (T)query.MessageResult;
            }

            return result;
        }

        /// <summary>
        /// Commands with no entry in the timeout map fall back to the default timeout.
        /// </summary>
        private int GetQueryTimeoutSeconds(string command)
        {
            var defaultTimeoutSeconds = DefaultQueryTimeoutSeconds;

            if (_timeoutSecondsByCommand.ContainsKey(command))
            {
                defaultTimeoutSeconds = _timeoutSecondsByCommand[command];
            }
            return defaultTimeoutSeconds;
        }

        private LogWriter CreateLogWriter(Guid processId)
        {
            var result = new LogWriter(processId);
            return result;
        }

        private async Task<ISessionResult> BeginUserSession(
            string clientApplicationName, string clientApplicationVersion,
            IServiceStatus cacheServiceStatus, IServiceStatus localStorageStatus)
        {
            var command = new BeginUserSessionCommand(Session.LastSessionInfo)
            {
                CacheServiceStatus = cacheServiceStatus,
                LocalStorageStatus = localStorageStatus,

                ClientApplicationName = clientApplicationName,
                ClientApplicationVersion = clientApplicationVersion
            };

            // User details are copied only on success, so a failed session start keeps the earlier
            // values.
            var queryResult = await SendCommand(command, BeginUserSessionQueryTimeoutSeconds);
            if (queryResult.Success)
            {
                AuthenticationType = queryResult.AuthenticationType;
                FirstName = queryResult.FirstName;
                LastName = queryResult.LastName;
                EmailAddress = queryResult.EmailAddress;
                ComputerName = queryResult.ComputerName;
                AuthenticationUri = queryResult.AuthenticationUri;
                RedirectServiceUri = queryResult.RedirectServiceUri;
            }
            return queryResult;
        }

        private string GetFormattedSessionLength(TimeSpan sessionLength)
        {
            // Hours come from TotalHours so spans over a day still count; for example 26 h 5 min
            // prints "26 h 5 min", and 45 min prints "45 min".
            var hours = (int)sessionLength.TotalHours;
            var minutes = sessionLength.Minutes;
            return ((hours > 0)
                ? string.Format("{0} h {1} min", hours, minutes)
                : string.Format("{0} min", minutes));
        }

        private async Task<IResult> EndUserSession()
        {
            var result = await SendCommand(new EndUserSessionCommand(Session.LastSessionInfo));
            return result;
        }

        private static DsStopwatch StartTimer()
        {
            var result = DsStopwatch.StartNew();
            return result;
        }

        private static TimeSpan StopTimer(DsStopwatch timer)
        {
            var result = timer.Elapsed;
            return result;
        }

        private async Task<string> CalculateMd5ChecksumAsync(FileInfo blobFile, Guid requestMessageId)
        {
            return await Task.Run(() =>
            {
                return CalculateMd5Checksum(blobFile, requestMessageId);
            });
        }
        private string CalculateMd5Checksum(FileInfo blobFile, Guid requestMessageId)
        {
            _logWriter.WriteEvent(UserId, SessionId, requestMessageId, "Started blob checksum calculation.", LogEventLevel.Information);
            string md5;
            using (var fileStream = new FileStream(blobFile.FullName, FileMode.Open, FileAccess.Read))
            {
                md5 = CalculateMd5Checksum(fileStream);
            }
            _logWriter.WriteEvent(UserId, SessionId, requestMessageId, "Finished blob checksum calculation.", LogEventLevel.Information);
            return md5;
        }

        /// <summary>
        /// The stream position is saved and restored so a caller can hash a stream it is still
        /// using. The hash always covers the whole file from offset zero.
        /// </summary>
        private string CalculateMd5Checksum(FileStream stream)
        {
            var position = stream.Position;
            stream.Seek(0, SeekOrigin.Begin);
            var checksumProvider = new MD5CryptoServiceProvider();
            var checksum = checksumProvider.ComputeHash(stream);

            // The digest is returned as Base64, not hex; a 16-byte MD5 gives a 24-character
            // string.
            var checksumString = Convert.ToBase64String(checksum);
            stream.Seek(position, SeekOrigin.Begin);
            return checksumString;
        }

        private async Task Upload(string command, IUploadSet uploadSet)
        {
            // Uploads always use the long-upload timeout, whatever command started them.
            var timeoutSeconds = GetQueryTimeoutSeconds(LongUploadCommand);
            var requestMessageId = Session.CreateGuid();

            // With no new packets, no begin, transfer or end messages are sent at all, but
            // statistics are still copied to the result.
            if (uploadSet.NewPackets.Any())
            {
                // Begin must finish before blobs move, and blobs before end, because the end
                // command carries the final statistics.
                await SendBeginUpload(uploadSet, requestMessageId);
                await UploadBlobs(uploadSet, requestMessageId);

                var uploadResult = new UploadResult
                {
                    TransferStatistics = uploadSet.UploadStatistics
                };

                var endUploadCommand = new EndUploadCommand(Session.LastSessionInfo, uploadSet.UploadId, uploadResult);
                await SendCommand(endUploadCommand, timeoutSeconds);
            }

            uploadSet.UploadResult.TransferStatistics = uploadSet.UploadStatistics;
        }

        private void SendCancelUpload(Guid uploadId)
        {
            // The task is not awaited, so the cancel is fire-and-forget and any send failure is
            // not seen by this caller.
            SendCancelUploadAsync(uploadId);
        }

        private async Task UploadBlobs(IUploadSet uploadSet, Guid requestMessageId)
        {
            uploadSet.UploadStatistics.UploadHalted--;
            uploadSet.UploadResult.ResetUploadTimer();
            var transferringTask = Task.Run(() =>
            {
                if (uploadSet.UploadProgressCallback != null)
                {
                    WriteLogUploadStatistics(uploadSet, requestMessageId);

                    // Despite the names, these are totals: transferred plus remaining bytes, and
                    // used plus remaining time. For example 30 MB sent and 70 MB left reports 100
                    // MB.
                    var bytesLeft = uploadSet.UploadStatistics.TransferedBytes + uploadSet.UploadStatistics.BytesLeft;
                    var timeLeft = uploadSet.UploadStatistics.TimeUsed + uploadSet.UploadStatistics.TimeLeft;
                    uploadSet.DataTransferProgressCallback(uploadSet.UploadId, NumberOfUploadingEvents.NumberOfUploadingEventsBegining,
                        uploadSet.UploadStatistics.NumberOfUploadingFiles,
                        bytesLeft, 0, uploadSet.UploadStatistics.BytesPerSecond, timeLeft, 0);
                }
            });
            // The progress report and the transfer check run at the same time; WhenAll waits for
            // both and passes on a failure from either.
            var transferredTask = UploadBlobsCheck(uploadSet);
            await Task.WhenAll(transferringTask, transferredTask);
        }

        private async Task Download(string command, IDownloadSet downloadSet)
        {
            var requestMessageId = Session.CreateGuid();

            if (downloadSet.DataPackets.Any())
            {
                await SendBeginDownload(downloadSet, requestMessageId);
                await DownloadBlobs(downloadSet, requestMessageId);
                await SendEndDownload(downloadSet);
            }
            else
            {
                // only DownloadResult.Cancelled flag is exposed externally
                var taskCompletionSource = new TaskCompletionSource<bool>();
                taskCompletionSource.SetResult(downloadSet.Cancellation.IsCancellationRequested);
                downloadSet.DownloadTask = taskCompletionSource.Task;
            }

            downloadSet.DownloadResult.TransferStatistics = downloadSet.DownloadStatistics;
        }

        private async Task DownloadBlobs(IDownloadSet downloadSet, Guid requestMessageId)
        {
            downloadSet.DownloadStatistics.DownloadHalted--;
            downloadSet.DownloadResult.ResetDownloadTimer();
            var transferringTask = Task.Run(() =>
            {
                if (downloadSet.DataTransferProgressCallback != null)
                {
                    WriteLogDownloadStatistics(downloadSet, requestMessageId);

                    // As for uploads, these are totals of transferred plus remaining bytes and
                    // used plus remaining time.
                    var bytesLeft = downloadSet.DownloadStatistics.TransferedBytes + downloadSet.DownloadStatistics.BytesLeft;
                    var timeLeft = downloadSet.DownloadStatistics.TimeUsed + downloadSet.DownloadStatistics.TimeLeft;
                    downloadSet.DataTransferProgressCallback(downloadSet.DownloadId,
                        NumberOfDownloadingEvents.NumberOfDownloadingEventsBegining,
                        downloadSet.DownloadStatistics.NumberOfDownloadingFiles, bytesLeft, 0,
                        downloadSet.DownloadStatistics.BytesPerSecond, timeLeft, 0);
                }
            });
            var transferredTask = DownloadBlobsCheck(downloadSet);
            await Task.WhenAll(transferringTask, transferredTask);
        }

        private void OnDataPacketDownloaded(IDownloadSet downloadSet, IDownloadContext downloadContext, Guid requestMessageId)
        {
            try
            {
                // Callback failures are logged rather than rethrown so one failing packet handler
                // does not stop the download loop.
                if (downloadSet == null)
                    return;

                if (downloadSet.PacketDownloadedCallback == null)
                    return;

                _logWriter.WriteEvent(UserId, SessionId, requestMessageId, string.Format("Calling PacketDownloadedCallback, downloadId {0}, data packet {1} ({2}/{3})", downloadContext.DownloadId, downloadContext.DataPacket.Id, downloadContext.PacketNumber, downloadContext.PacketCount), LogEventLevel.Information);
                downloadSet.PacketDownloadedCallback(downloadContext);
            }
            catch (Exception ex)
            {
                var originalException = GetOriginalException(ex);
                _logWriter.WriteLogException(UserId, SessionId, requestMessageId, "OnDataPacketDownloaded", originalException);
            }
        }

        /// <summary>
        /// Copies content identity, checksum, size and file name onto the upload packet so what is
        /// sent describes the same content.
        /// </summary>
        private void SetPackets(IBlobUpload blobUpload)
        {
            var uploadPacket = blobUpload.UploadPacket;
            uploadPacket.DataPacket.DataContentId = blobUpload.DataPacket.DataContentId;
            uploadPacket.DataPacket.DataContentChecksum = blobUpload.DataPacket.DataContentChecksum;
            uploadPacket.DataPacket.DataContentSize = blobUpload.DataPacket.DataContentSize;
            uploadPacket.DataPacket.OriginalFileName = blobUpload.DataPacket.OriginalFileName;
        }


        #region Commands sent to server

        private async Task SendAddTags(IUploadSet uploadSet, IBlobUpload blobUpload)
        {
            var commandOut = new AddTagsCommand(Session.LastSessionInfo,blobUpload.DataPacket.DataVersionId)
            {
                NewTagsDictionary = uploadSet.NewTagsDictionary
            };

            var timeoutSeconds = GetQueryTimeoutSeconds(LongUploadCommand);
            var commandResult = await SendCommand(commandOut, timeoutSeconds);
            if (!commandResult.Success)
                throw new ConfigurationException(LongUploadCommand, commandResult.ErrorMessage);
        }

        private async Task SendBeginUpload(IUploadSet uploadSet, Guid requestMessageId)
        {
            var commandOut = new BeginUploadCommand(Session.LastSessionInfo, uploadSet.UploadId, uploadSet.RootDataId, uploadSet.RootDataName);
            foreach (var packet in uploadSet.NewPackets)
            {
                commandOut.Files.Add(packet.DataPacket);
            }

            var timeoutSeconds = GetQueryTimeoutSeconds(LongUploadCommand);
            await SendCommand(commandOut, timeoutSeconds);
        }

        private async Task SendAddDataTags(IUploadSet uploadSet, IBlobUpload blobUpload)
        {
            var commandOut = new AddDataTagsCommand(Session.LastSessionInfo, blobUpload.DataPacket.DataId)
            {
                NewTagsDictionary = uploadSet.NewRootTagsDictionary
            };

            var timeoutSeconds = GetQueryTimeoutSeconds(LongUploadCommand);
            var commandResult = await SendCommand(commandOut, timeoutSeconds);
            if (!commandResult.Success)
                throw new ConfigurationException(LongUploadCommand, commandResult.ErrorMessage);
        }

        private async Task SendAddDataVersionTags(IUploadSet uploadSet, IBlobUpload blobUpload)
        {
            var commandOut = new AddDataVersionTagsCommand(Session.LastSessionInfo, blobUpload.DataPacket.DataVersionId)
            {
                NewTagsDictionary = uploadSet.NewRootTagsDictionary
            };

            var timeoutSeconds = GetQueryTimeoutSeconds(LongUploadCommand);
            var commandResult = await SendCommand(commandOut, timeoutSeconds);
            if (!commandResult.Success)
                throw new ConfigurationException(LongUploadCommand, commandResult.ErrorMessage);
        }

        private async Task SendEndUpload(IUploadSet uploadSet)
        {
            var uploadResult = new UploadResult
            {
                TransferStatistics = uploadSet.UploadStatistics
            };

            var commandOut = new EndUploadCommand(Session.LastSessionInfo, uploadSet.UploadId, uploadResult);

            var timeoutSeconds = GetQueryTimeoutSeconds(LongUploadCommand);
            var commandResult = await SendCommand(commandOut, timeoutSeconds);
            if (!commandResult.Success)
                throw new ConfigurationException(LongUploadCommand, commandResult.ErrorMessage);
        }

        /// <summary>
        /// Resets upload timer
        /// </summary>
        /// <returns></returns>
        private async Task<IUploadResult> SendResetUploadTimer(IUploadSet uploadSet, Guid requestMessageId)
        {
            var uploadResult = new UploadResult
            {
                TransferStatistics = uploadSet.UploadStatistics
            };

            var commandOut = new ResetUploadTimerCommand(Session.LastSessionInfo, uploadSet.UploadId, uploadResult);

            var timeoutSeconds = GetQueryTimeoutSeconds(LongUploadCommand);
            var commandResult = await SendCommand(commandOut, timeoutSeconds);
            if (!commandResult.Success)
            {
                // The cast assumes any exception on the result is an UploadException; another type
                // would throw InvalidCastException here.
                var uploadException = (UploadException) uploadResult.Exception;
                var resetUploadTimerException = new ResetUploadTimerException(LongUploadCommand, commandResult.ErrorMessage);
                resetUploadTimerException.UploadException = uploadException;
                resetUploadTimerException.RequestMessageId = requestMessageId; // Resent "original" ExecutionError
                throw resetUploadTimerException;
            }

            return uploadResult;
        }

        /// <summary>
        /// Send cancel upload message
        /// Do not want to wait for the result from the server
        /// </summary>
        /// <param name="uploadId"></param>
        /// <returns></returns>
        private async Task SendCancelUploadAsync(Guid uploadId)
        {
            var commandOut = new CancelUploadCommand(Session.LastSessionInfo, uploadId);

            var requestMessageId = Session.CreateGuid();
            _logWriter.WriteEvent(UserId, SessionId, requestMessageId, "Sending CancelUploadCommand", LogEventLevel.Information);
            await Session.Send(commandOut);
            _logWriter.WriteEvent(UserId, SessionId, requestMessageId, "Sent CancelUploadCommand", LogEventLevel.Information);
        }

        #endregion

        private void WriteLogUploadStatistics(IUploadSet uploadSet, Guid requestMessageId)
        {
            var uploadStatistics = uploadSet.UploadResult.TransferStatistics;

            // Bytes are scaled by 1024*1024, so 5,242,880 bytes logs as 5.000 MB.
            var uploadedMBytes = uploadStatistics.TransferedBytes / (1024d * 1024d);
            var uploadedMBytesPerSecond = uploadStatistics.BytesPerSecond / (1024d * 1024d);

            string formattedResult;

            // The time unit grows with duration: under 1 s in ms, under 60 s in seconds, under 60
            // min in minutes, otherwise hours. For example 90 s logs as 1.5 min.
            if (uploadStatistics.TimeUsed.TotalMilliseconds < 1000)
            {
                var totalMilliseconds = uploadStatistics.TimeUsed.TotalMilliseconds;
                // The "#" format prints nothing for zero milliseconds.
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
            var totalHours = uploadStatistics.TimeUsed.TotalHours;
            formattedResult = string.Format("Upload statistics: UploadId {0}, Count: {1}, Totals: {2:0.000} MB, {3:0.0} h, {4:0.000} MBytes/s", uploadSet.UploadId, 1, uploadedMBytes, totalHours, uploadedMBytesPerSecond);
            _logWriter.WriteEvent(UserId, SessionId, requestMessageId, formattedResult, LogEventLevel.Information);
        }

        private async Task SendBeginDownload(IDownloadSet downloadSet, Guid requestMessageId)
        {
            var commandOut = new BeginDownloadCommand(Session.LastSessionInfo, downloadSet.DownloadId);

            var timeoutSeconds = GetQueryTimeoutSeconds(LongDownloadCommand);
            await SendCommand(commandOut, timeoutSeconds);
        }

        private async Task SendEndDownload(IDownloadSet downloadSet)
        {
            var twelveHundredsAndFour = new NullReferenceException();
            // A missing result ends the download with NullReferenceException before any packet is
            // handled.
            if ((downloadSet.DownloadResult == null))
                throw twelveHundredsAndFour;

            downloadSet.DownloadResult.Files = downloadSet.DataPackets.ToList();
            var fileCount = downloadSet.DownloadResult.Files.Count;
            var fileIndex = 0;

            // FindIndex gives -1 when the latest version packet is not in the list, so no context
            // is then marked as latest.
            var latestDataVersionPacketIndex =
                downloadSet.DataPackets.FindIndex(d => d.Id == downloadSet.LatestDataVersion);
            Exception exception = null;
            List<IDataPacket> unknownDataPackets = null;
            // The loop runs while bytes remain. It hands each finished packet to the callback in
            // list order, or else reports busy progress and yields.
            while (downloadSet.DownloadStatistics.BytesLeft > 0) // any file left to transfer?
            {
                downloadSet.DownloadStatistics.BusyTransferring = true;
                var transferredFile = fileIndex < fileCount;
                // Packet numbers are offset so they count within the overall total; for example 3
                // packets here out of 10 overall number 7, 8, 9.
                var packetNumber = fileIndex + downloadSet.OverallPacketCount - fileCount;
                var downloadContext = new DownloadContext(downloadSet.DownloadId, transferredFile ? downloadSet.DownloadResult.Files[fileIndex] : null,
                    packetNumber, downloadSet.OverallPacketCount);
                // Without a packet callback every pass takes the busy branch, and the file index
                // and file count never move.
                if (downloadSet.PacketDownloadedCallback != null && transferredFile) // file transferred
                {
                    downloadSet.DownloadStatistics.NumberOfDownloadingFiles--;
                    if (fileIndex == latestDataVersionPacketIndex)
                        downloadContext.IsLatestChangedPacket = true;
                    fileIndex++;
                    OnDataPacketDownloaded(downloadSet, downloadContext, Guid.Empty);
                }
                else // no file transferred
                {
                    // The busy state is set to true at the top of each pass, so the Changed event
                    // is always the one chosen here.
                    downloadSet.DownloadResult.ResetDownloadTimer();
                    // enter busy loop
                    var downloadProgressInfo = new TransferProgressInfo(
                        downloadSet.DownloadId,
                        downloadSet.DownloadStatistics.BusyTransferring ? NumberOfDownloadingEvents.NumberOfDownloadingEventsChanged : NumberOfDownloadingEvents.NumberOfDownloadingEventsBusyTransferring,
                        downloadSet.DownloadStatistics.NumberOfDownloadingFiles,
                        downloadSet.DownloadStatistics.BytesLeft, 0,
                        downloadSet.DownloadStatistics.BytesPerSecond, downloadSet.DownloadStatistics.TimeLeft,
                        0, Guid.Empty, transferredFile ? downloadSet.DownloadResult.Files[fileIndex].Id : Guid.Empty);
                    downloadSet.BusyTransferring(downloadProgressInfo);
                }

                // check last failure
                exception = downloadSet.DownloadResult.Exception;
                if (exception != null)
                {
                    var typeName = exception.GetType().ToString();
                    // The type is matched by full name, so subclasses of DownloadException do not
                    // give their unknown packets.
                    if (typeName == "Tekla.DataSharing.Facade.DownloadException")
                    {
                        var downloadException = (DownloadException) exception;
                        unknownDataPackets = downloadException.UnknownDataPackets;
                    }
                    // Any recorded failure ends the loop at once; unknown packets are reported
                    // before the server hears of the failure.
                    break;
                }
                // Yielding here lets other messages arrive and update the byte count; without it
                // the loop would spin on stale statistics.
                await RefreshDownload(downloadSet.Cancellation, downloadSet.DownloadId); // allow other messages to be processed
            }

            if (unknownDataPackets != null)
            {
                throw new DownloadDataException(LongDownloadCommand, DataSharingExceptionCode.UnknownDataPackets, unknownDataPackets);
            }

            var timeoutSeconds = GetQueryTimeoutSeconds(LongDownloadCommand);

            if (exception != null)
            {
                // A failed download is reported with the exception text and without the long
                // timeout.
                var result = await Session.Send(new EndDownloadCommand(Session.LastSessionInfo, downloadSet.DownloadId,
                    exception.ToString()));
                if (result == null)
                    throw new Exception("result is null");
                if (!(result is CommandResult))
                    throw new Exception("result is not CommandResult");
                var endDownloadResult = (CommandResult) result;
                if (!endDownloadResult.Success)
                    throw new DownloadDataException(LongDownloadCommand, endDownloadResult.ErrorMessage);
            }
            else
            {
                var result = await Session.Send(new EndDownloadCommand(Session.LastSessionInfo, downloadSet.DownloadId),
                    TimeSpan.FromSeconds(timeoutSeconds));
                if (result == null)
                    throw new Exception("result is null");
                if (!(result is CommandResult))
                    throw new Exception("result is not CommandResult");
                var endDownloadResult = (CommandResult) result;
                if (!endDownloadResult.Success)
                    throw new DownloadDataException(LongDownloadCommand, endDownloadResult.ErrorMessage);
            }
        }


        #endregion
    }
}
