/*
 * Holds the facade's shared state and its lifecycle, and turns internal query and blob-transfer
 * work into result objects rather than exceptions. Every query and download carries the current
 * user id (Guid.Empty when no user is set), the instance's ProcessId and the assembly version. It
 * also shares one lock object with each download set and download result. All download overloads
 * build a DownloadSet and pass it to DownloadPacketContents. That method asks for blob download
 * URLs, writes each blob to a file, calls the packet callback for each packet in order, then ends
 * the download. Exceptions raised inside the try blocks of GetDataVersion and
 * DownloadPacketContents are caught and written onto the returned result by HandleException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Tekla.DataSharing.DataTransfer;
using Tekla.Technology.Messaging;
using Tekla.DataSharing.BlobStorage;
using System.Runtime.ExceptionServices;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// The DataSharingFacade class is the interface to sharing data between client applications.
    /// </summary>
#pragma warning disable CS1591
    public sealed partial class DataSharingFacade : FeatureFacadeBase, IAuthentication, IAuthorization, IDataExplorer, IDataSharing, ITestApplication
    {
        #region state

        /// <summary>
        /// Single lock object, handed out through Sync to every DownloadSet and DownloadResult
        /// built here, so they all lock on the same instance.
        /// </summary>
        private readonly object _sync = new object();
        private readonly LogWriter _logWriter;
        /// <summary>
        /// Per-command timeouts in seconds, keyed by command name.
        /// </summary>
        private readonly Dictionary<string, int> _timeoutSecondsByCommand = new Dictionary<string, int>();
        /// <summary>
        /// Disposed by Dispose after the polling timer has been stopped.
        /// </summary>
        private SessionCache _sessionCache = new SessionCache();
        private bool _disposed;

        private Action<IDataVersionNotification> _dataVersionEventCallback;
        private Guid _eventSubscriptionDataId;
        private string _currentDataEventChannelName = string.Empty;
        private int _eventsPollingIntervalSeconds;
        /// <summary>
        /// Stopped and cleared in Dispose.
        /// </summary>
        private AwaitableTimer _onPremisesEventPollingTimer;

        /// <summary>
        /// Creates a facade that talks to the data sharing service at the given address with the
        /// given access token.
        /// </summary>
        public DataSharingFacade(string serviceAddress, string accessToken)
            : base(serviceAddress, accessToken)
        {
            // A new id for each facade instance. It is passed to CreateLogWriter and sent as
            // ClientProcessId with each query, so logs and queries from one instance share it.
            ProcessId = Guid.NewGuid();
            // Taken from this assembly's version. It is sent as ClientVersion with queries and
            // exposed through DomainFacadeVersion.
            Version = typeof(DataSharingFacade).Assembly.GetName().Version;
            DefaultQueryTimeoutSeconds = -1;
            // Starts empty rather than null; it is written into every log event from this class.
            SessionId = string.Empty;
            // Must run after ProcessId is assigned, because the log writer is created with that
            // id.
            _logWriter = CreateLogWriter(ProcessId);
        }

        public string DomainIdentifier
        {
            get { return "DataSharingFacade"; }
        }

        public Version DomainFacadeVersion
        {
            get { return Version; }
        }

        /// <summary>
        /// Passes straight through to the log writer, so setting it changes where log notifications
        /// go.
        /// </summary>
        public Action<ILogNotification> WriteLogCallback
        {
            get { return _logWriter.WriteLogCallback; }
            set { _logWriter.WriteLogCallback = value; }
        }

        public Guid ProcessId { get; private set; }

        public int DefaultQueryTimeoutSeconds { get; set; }

        public IUser CurrentUser { get; private set; }

        public string SessionId { get; private set; }

        /// <summary>
        /// After this runs, UserId returns Guid.Empty, and any later query or download set carries
        /// an empty user id.
        /// </summary>
        public void ResetCurrentUser()
        {
            CurrentUser = null;
        }

        /// <summary>
        /// Stops the on-premises polling timer before disposing the session cache, then marks the
        /// facade disposed.
        /// </summary>
        public void Dispose()
        {
            if (_onPremisesEventPollingTimer != null)
            {
                _onPremisesEventPollingTimer.Stop();
                _onPremisesEventPollingTimer = null;
            }
            _sessionCache.Dispose();
            _disposed = true;
        }

        private Version Version { get; set; }

        /// <summary>
        /// Guid.Empty when no user is set. This value, not CurrentUser, is what queries, log events
        /// and download sets receive.
        /// </summary>
        private Guid UserId
        {
            get { return CurrentUser == null ? Guid.Empty : CurrentUser.Id; }
        }

        private object Sync
        {
            get { return _sync; }
        }

        private string ClientApplicationName { get; set; }

        private string ClientApplicationVersion { get; set; }

        private IServiceStatus CacheServiceStatus { get; set; }

        private IServiceStatus LocalStorageStatus { get; set; }

        private DsStopwatch SessionTimer { get; set; }

        #endregion

        #region data transfer API

        /// <summary>
        /// Throws on the first tag whose key exactly matches a reserved name; default string
        /// equality makes the match case-sensitive. For example, a tag "Name" throws, while "name"
        /// passes, and data with no tags passes.
        /// </summary>
        private void CheckDataTags(IData data)
        {
            string[] ReservedMetadataTags = { "DataType", "Name", "Description" };

            foreach (var tag in data.Tags)
            {
                if (ReservedMetadataTags.Contains(tag.Key))
                {
                    throw new ArgumentException(tag.Key + " is a reserved key type and cannot be used.");
                }
            }
        }

        /// <summary>
        /// Same check as CheckDataTags, but only "Description" is reserved for data versions.
        /// </summary>
        private void CheckDataVersionTags(IDataVersion dataVersion)
        {
            string[] ReservedMetadataTags = { "Description" };

            foreach (var tag in dataVersion.Tags)
            {
                if (ReservedMetadataTags.Contains(tag.Key))
                {
                    throw new ArgumentException(tag.Key + " is a reserved key type and cannot be used.");
                }
            }
        }

        #endregion

        #region data API

        /// <summary>
        /// Always stamps the query id on the result as its MessageId. A failed reply copies its
        /// error message and code onto the result and returns false. A null reply is treated as
        /// success here and returns true.
        /// </summary>
        private bool QuerySucceeded(IQuery query, IQueryResult queryResult, IResult result)
        {
            result.MessageId = query.Id;

            if ((queryResult != null) && !queryResult.Success)
            {
                result.Success = false;
                result.ErrorMessage = CreateResultErrorMessage(queryResult);
                result.ErrorCode = CreateResultErrorCode(queryResult);
                return false;
            }
            else
            {
                return true;
            }
        }

        #endregion

        #region data version API

        /// <summary>
        /// Fetches one data version through a list query. It checks facade status, logs the
        /// timeout, checks cancellation, sends the query, maps the first returned version with its
        /// users, and logs the elapsed time. Any exception, including cancellation, goes to
        /// HandleException, so the caller gets the result object instead of an exception.
        /// </summary>
        private async Task<IDataVersionResult> GetDataVersion(string command, Guid dataId, Guid dataVersionId, CancellationToken cancellationToken)
        {
            // An empty dataVersionId gets a fresh Guid, so the result id is never empty. For
            // example, Guid.Empty becomes a new random id, while any other id is kept as is.
            var result = new DataVersionResult(dataVersionId == Guid.Empty ? Guid.NewGuid() : dataVersionId);
            try
            {
                var correlationId = Guid.NewGuid();
                // Runs inside the try, so anything it raises is recorded on the result.
                CheckFacadeStatus(result);
                int timeout = GetQueryTimeoutSeconds(command);
                _logWriter.WriteEvent(UserId, SessionId, correlationId, string.Format("{0}: data {1}, data version {2}, waiting for reply {3} s", command, dataId, dataVersionId, timeout), LogEventLevel.Information);

                // Cancellation is checked before the query is sent, and checked again after the
                // reply.
                cancellationToken.ThrowIfCancellationRequested();

                var timer = StartTimer();
                var query = new ListDataVersionsQuery(command, dataId, dataVersionId, correlationId)
                {
                    CurrentUserId = UserId,
                    ClientVersion = Version.ToString(),
                    ClientProcessId = ProcessId
                };
                IListDataVersionsQueryResult res = await SendListQuery<IListDataVersionsQueryResult>(query, timeout, cancellationToken).ConfigureAwait(false);

                if (QuerySucceeded(query, res, result))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // Only the first listed version is used. An empty list makes First throw
                    // InvalidOperationException, which the catch records on the result.
                    result.DataVersion = DtToDsTypesFactory.CreateDataVersion(res.DataVersionList.First(), res.Users);
                    // The "{1:0}" format rounds the elapsed time to whole milliseconds.
                    _logWriter.WriteEvent(UserId, SessionId, correlationId, string.Format("{0}: {1:0} ms", command, StopTimer(timer).TotalMilliseconds), LogEventLevel.Information);
                }
            }
            catch (Exception exception)
            {
                HandleException(command, exception, result);
            }
            return result;
        }
        #endregion

        #region transfer API

        /// <summary>
        /// The data packet overloads all use FullAndChangePackets mode. This one sets no target;
        /// the other two set the target by version id or by version number.
        /// </summary>
        private async Task<IDownloadResult> DownloadDataPacketContents(string command, Guid downloadId, Guid dataId, string downloadFolder, Action<IDownloadContext> packetDownloadedCallback, IProgress<TransferProgressInfo> progress, CancellationToken cancellationToken, object userObject)
        {
            var downloadSet = CreateDownloadSet(downloadId, dataId, DownloadMode.FullAndChangePackets, downloadFolder, packetDownloadedCallback, progress, cancellationToken, userObject);
            return await DownloadPacketContents(command, downloadSet).ConfigureAwait(false);
        }

        /// <summary>
        /// Sets the target by version id.
        /// </summary>
        private async Task<IDownloadResult> DownloadDataPacketContents(string command, Guid downloadId, Guid dataId, Guid targetDataVersionId, string downloadFolder, Action<IDownloadContext> packetDownloadedCallback, IProgress<TransferProgressInfo> progress, CancellationToken cancellationToken, object userObject)
        {
            var downloadSet = CreateDownloadSet(downloadId, dataId, DownloadMode.FullAndChangePackets, downloadFolder, packetDownloadedCallback, progress, cancellationToken, userObject);
            downloadSet.TargetDataVersionId = targetDataVersionId;
            return await DownloadPacketContents(command, downloadSet).ConfigureAwait(false);
        }

        /// <summary>
        /// Sets the target by version number.
        /// </summary>
        private async Task<IDownloadResult> DownloadDataPacketContents(string command, Guid downloadId, Guid dataId, int targetDataVersionNumber, string downloadFolder, Action<IDownloadContext> packetDownloadedCallback, IProgress<TransferProgressInfo> progress, CancellationToken cancellationToken, object userObject)
        {
            var downloadSet = CreateDownloadSet(downloadId, dataId, DownloadMode.FullAndChangePackets, downloadFolder, packetDownloadedCallback, progress, cancellationToken, userObject);
            downloadSet.TargetDataVersionNumber = targetDataVersionNumber;
            return await DownloadPacketContents(command, downloadSet).ConfigureAwait(false);
        }

        /// <summary>
        /// The change packet overloads use ChangePackets mode. This one sets both baseline and
        /// target by id; the next sets only a baseline id; the last sets both by number.
        /// </summary>
        private async Task<IDownloadResult> DownloadChangePacketContents(string command, Guid downloadId, Guid dataId, Guid baselineDataVersionId, Guid targetDataVersionId, string downloadFolder, Action<IDownloadContext> packetDownloadedCallback, IProgress<TransferProgressInfo> progress, CancellationToken cancellationToken, object userObject)
        {
            var downloadSet = CreateDownloadSet(downloadId, dataId, DownloadMode.ChangePackets, downloadFolder, packetDownloadedCallback, progress, cancellationToken, userObject);
            downloadSet.BaselineDataVersionId = baselineDataVersionId;
            downloadSet.TargetDataVersionId = targetDataVersionId;
            return await DownloadPacketContents(command, downloadSet).ConfigureAwait(false);
        }

        private async Task<IDownloadResult> DownloadChangePacketContents(string command, Guid downloadId, Guid dataId, Guid baselineDataVersionId, string downloadFolder, Action<IDownloadContext> packetDownloadedCallback, IProgress<TransferProgressInfo> progress, CancellationToken cancellationToken, object userObject)
        {
            var downloadSet = CreateDownloadSet(downloadId, dataId, DownloadMode.ChangePackets, downloadFolder, packetDownloadedCallback, progress, cancellationToken, userObject);
            downloadSet.BaselineDataVersionId = baselineDataVersionId;
            return await DownloadPacketContents(command, downloadSet).ConfigureAwait(false);
        }

        private async Task<IDownloadResult> DownloadChangePacketContents(string command, Guid downloadId, Guid dataId, int baselineDataVersionNumber, int targetDataVersionNumber, string downloadFolder, Action<IDownloadContext> packetDownloadedCallback, IProgress<TransferProgressInfo> progress, CancellationToken cancellationToken, object userObject)
        {
            var downloadSet = CreateDownloadSet(downloadId, dataId, DownloadMode.ChangePackets, downloadFolder, packetDownloadedCallback, progress, cancellationToken, userObject);
            downloadSet.BaselineDataVersionNumber = baselineDataVersionNumber;
            downloadSet.TargetDataVersionNumber = targetDataVersionNumber;
            return await DownloadPacketContents(command, downloadSet).ConfigureAwait(false);
        }

        /// <summary>
        /// The internal token source is linked to the caller's token, so cancelling the caller's
        /// token cancels the transfer. The source can also be cancelled on its own. This runs
        /// before the try in DownloadPacketContents, so an exception here, such as DirectoryInfo
        /// rejecting a null folder, faults the returned task instead of being recorded on the
        /// result.
        /// </summary>
        private DownloadSet CreateDownloadSet(Guid downloadId, Guid dataId, DownloadMode downloadMode, string downloadFolder, Action<IDownloadContext> packetDownloadedCallback, IProgress<TransferProgressInfo> progress, CancellationToken cancellationToken, object userObject)
        {
            return new DownloadSet(Sync, downloadId, UserId)
            {
                DataId = dataId,
                DownloadMode = downloadMode,
                DownloadFolder = new DirectoryInfo(downloadFolder),
                PacketDownloadedCallback = packetDownloadedCallback,
                Progress = progress,
                CancellationToken = cancellationToken,
                UserObject = userObject,
                DownloadResult = new DownloadResult(Sync, downloadId),
                InternalTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken)
            };
        }

        /// <summary>
        /// The one download run: defines the packets, copies each blob into the download folder
        /// under the packet's original file name, hands each packet to the callback and ends the
        /// download.
        /// </summary>
        private async Task<IDownloadResult> DownloadPacketContents(string command, DownloadSet downloadSet)
        {
            // One id ties together the URL request, the packet callbacks and the statistics log
            // entry of a single download run.
            var requestMessageId = Guid.NewGuid();
            try
            {
                CheckFacadeStatus(downloadSet.DownloadResult);
                // When this succeeds, the set's BlobDownloads and the result's data, version,
                // packet and baseline collections are read below.
                await SendGetBlobStorageDownloadUrl(downloadSet, requestMessageId).ConfigureAwait(false);
                // When the URL request fails, nothing is transferred and the result is returned
                // with its error.
                if (downloadSet.DownloadResult.Success)
                {
                    downloadSet.TransferTimer = DsStopwatch.StartNew();
                    var blobStorageClient = new BlobStorageClient();
                    foreach (var blobDownload in downloadSet.BlobDownloads)
                    {
                        // FileMode.Create truncates any existing file of that name in the download
                        // folder.
                        var filePath = Path.Combine(downloadSet.DownloadFolder.FullName, blobDownload.DataPacket.OriginalFileName);
                        using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                        {
                            // Blobs download one at a time. The set is passed as state to
                            // OnBlobDownloadTransferProgress, and the internal token stops the
                            // transfer.
                            await blobStorageClient.DownloadAsync(blobDownload.ContainerSas, GenerateBlobName(blobDownload.DataPacket.DataContentId), fileStream, downloadSet.DownloadId, blobDownload.BlobId, OnBlobDownloadTransferProgress, downloadSet, downloadSet.InternalTokenSource.Token).ConfigureAwait(false);
                        }
                    }
                    // TimeUsed covers only the blob transfers, not the callbacks or ending the
                    // download.
                    downloadSet.TransferStatistics.TimeUsed = downloadSet.TransferTimer.Elapsed;

                    var downloadResult = downloadSet.DownloadResult;
                    // The pre-increment makes numbering start at 1. With three packets, the
                    // callbacks see 1/3, 2/3 and 3/3.
                    var packetNumber = 0;
                    foreach (var dataPacket in downloadResult.DataPacketList)
                    {
                        var downloadContext = new DownloadContext(downloadSet.DownloadId, Guid.NewGuid())
                        {
                            Data = downloadResult.DataList.First(),
                            DataVersion = downloadResult.DataVersionList.First(dataVersion => dataVersion.Id == dataPacket.DataVersionId),
                            DataPacket = dataPacket,
                            NewContentBaselines = downloadResult.NewContentBaselinesByDataVersionId[dataPacket.DataVersionId],
                            OldContentBaselines = downloadResult.OldContentBaselinesByDataVersionId[dataPacket.DataVersionId],
                            PacketNumber = ++packetNumber,
                            PacketCount = downloadResult.DataPacketList.Count,
                            UserObject = downloadSet.UserObject
                        };
                        // Callbacks run only after every file is written, in DataPacketList order.
                        OnDataPacketDownloaded(downloadSet, downloadContext, requestMessageId);
                    }

                    // The download is ended after all callbacks have run. The statistics are
                    // copied onto the result only after that.
                    await EndDownloadAsync(downloadSet).ConfigureAwait(false);
                    downloadResult.TransferStatistics = downloadSet.TransferStatistics;
                    WriteLogDownloadStatistics(downloadSet, requestMessageId);
                }
            }
            catch (Exception exception)
            {
                // A failure seen by the progress handler cancels the transfer; that failure is the
                // one reported.
                HandleException(command, downloadSet.Exception ?? exception, downloadSet.DownloadResult);
            }
            // The same result object comes back whether the download succeeded or failed.
            return downloadSet.DownloadResult;
        }
        #endregion
    }
#pragma warning restore CS1591
}
