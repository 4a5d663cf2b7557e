/*
 * Public async entry points for packet downloads, data-version event subscriptions and test runs.
 * Each method first writes a log delimiter carrying its operation name, then awaits a private
 * helper, passing that same name as the first argument. The awaits use ConfigureAwait(false), so
 * the code after them does not resume on the caller's synchronization context. The two event
 * methods share _eventSubscriptionDataId, which holds the one data id the facade treats as
 * subscribed. Subscribing to a different id unsubscribes the current one first.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.Facade
{
    public sealed partial class DataSharingFacade : FeatureFacadeBase, IFeatureFacade, IAuthentication, IAuthorization,
        IDataExplorer, IDisposable, IDataSharing, ITestApplication
    {
        /// <summary>
        /// Change-packet download between two explicit version numbers, for example baseline 3 to
        /// target 7. Both numbers go to the helper unchanged, and each downloaded packet is
        /// reported through packetDownloadedCallback.
        /// </summary>
        public async Task<IDownloadResult> DownloadChangePacketContentsAsync(
            Guid downloadId,
            Guid dataId,
            int baselineDataVersionNumber,
            int targetDataVersionNumber,
            string downloadFolder,
            Action<IDownloadContext> packetDownloadedCallback,
            IProgress<TransferProgressInfo> progress = null,
            CancellationToken cancellationToken = default(CancellationToken),
            Object userObject = null)
        {
            _logWriter.WriteDelimiter(UserId, SessionId, "DownloadChangePacketContents");
            // Only the operation name is fixed here. Downloading, progress reporting and
            // cancellation are all handled inside the helper, which receives every caller
            // argument.
            return await DownloadChangePacketContents(
                "DownloadChangePacketContents", downloadId, dataId, baselineDataVersionNumber,
                targetDataVersionNumber, downloadFolder, packetDownloadedCallback, progress,
                cancellationToken, userObject).ConfigureAwait(false);
        }

        /// <summary>
        /// Identifies the baseline by version id and gives no target. The helper overload without a
        /// target decides which version the change packets lead to.
        /// </summary>
        public async Task<IDownloadResult> DownloadChangePacketContentsAsync(
            Guid downloadId,
            Guid dataId,
            Guid baselineDataVersionId,
            string downloadFolder,
            Action<IDownloadContext> packetDownloadedCallback,
            IProgress<TransferProgressInfo> progress = null,
            CancellationToken cancellationToken = default(CancellationToken),
            Object userObject = null)
        {
            _logWriter.WriteDelimiter(UserId, SessionId, "DownloadChangePacketContents");
            return await DownloadChangePacketContents(
                "DownloadChangePacketContents", downloadId, dataId, baselineDataVersionId,
                downloadFolder, packetDownloadedCallback, progress, cancellationToken,
                userObject).ConfigureAwait(false);
        }

        /// <summary>
        /// Same as the id-based overload, but the baseline is a version number.
        /// </summary>
        public async Task<IDownloadResult> DownloadChangePacketContentsAsync(
            Guid downloadId,
            Guid dataId,
            int baselineDataVersionNumber,
            string downloadFolder,
            Action<IDownloadContext> packetDownloadedCallback,
            IProgress<TransferProgressInfo> progress = null,
            CancellationToken cancellationToken = default(CancellationToken),
            Object userObject = null)
        {
            _logWriter.WriteDelimiter(UserId, SessionId, "DownloadChangePacketContents");
            return await DownloadChangePacketContents(
                "DownloadChangePacketContents", downloadId, dataId, baselineDataVersionNumber,
                downloadFolder, packetDownloadedCallback, progress, cancellationToken,
                userObject).ConfigureAwait(false);
        }

        /// <summary>
        /// Downloads whole data packets for the given target version number rather than changes
        /// from a baseline.
        /// </summary>
        public async Task<IDownloadResult> DownloadDataPacketContentsAsync(
            Guid downloadId,
            Guid dataId,
            int targetDataVersionNumber,
            string downloadFolder,
            Action<IDownloadContext> packetDownloadedCallback,
            IProgress<TransferProgressInfo> progress = null,
            CancellationToken cancellationToken = default(CancellationToken),
            Object userObject = null)
        {
            _logWriter.WriteDelimiter(UserId, SessionId, "DownloadDataPacketContents");
            return await DownloadDataPacketContents(
                "DownloadDataPacketContents", downloadId, dataId, targetDataVersionNumber,
                downloadFolder, packetDownloadedCallback, progress, cancellationToken,
                userObject).ConfigureAwait(false);
        }

        /// <summary>
        /// Selects the target version by its id instead of its number.
        /// </summary>
        public async Task<IDownloadResult> DownloadDataPacketContentsAsync(
            Guid downloadId,
            Guid dataId,
            Guid targetDataVersionId,
            string downloadFolder,
            Action<IDownloadContext> packetDownloadedCallback,
            IProgress<TransferProgressInfo> progress = null,
            CancellationToken cancellationToken = default(CancellationToken),
            Object userObject = null)
        {
            _logWriter.WriteDelimiter(UserId, SessionId, "DownloadDataPacketContents");
            return await DownloadDataPacketContents(
                "DownloadDataPacketContents", downloadId, dataId, targetDataVersionId,
                downloadFolder, packetDownloadedCallback, progress, cancellationToken,
                userObject).ConfigureAwait(false);
        }

        /// <summary>
        /// No version argument is passed, so the helper chooses which version of the data to
        /// download.
        /// </summary>
        public async Task<IDownloadResult> DownloadDataPacketContentsAsync(
            Guid downloadId,
            Guid dataId,
            string downloadFolder,
            Action<IDownloadContext> packetDownloadedCallback,
            IProgress<TransferProgressInfo> progress = null,
            CancellationToken cancellationToken = default(CancellationToken),
            Object userObject = null)
        {
            _logWriter.WriteDelimiter(UserId, SessionId, "DownloadDataPacketContents");
            return await DownloadDataPacketContents(
                "DownloadDataPacketContents", downloadId, dataId,
                downloadFolder, packetDownloadedCallback, progress, cancellationToken,
                userObject).ConfigureAwait(false);
        }

        /// <summary>
        /// Keeps at most one subscription, keyed by _eventSubscriptionDataId.
        /// </summary>
        public async Task<IResult> SubscribeDataVersionEventsAsync(Guid dataId,
            Action<IDataVersionNotification> dataVersionEventCallback)
        {
            _logWriter.WriteDelimiter(UserId, SessionId, "SubscribeDataVersionEvents");
            // If dataId is already the subscribed id, this logs the fact and returns a new Result
            // without calling SubscribeDataEvents. In that case the callback passed in now is not
            // registered.
            if (_eventSubscriptionDataId == dataId)
            {
                _logWriter.WriteEvent(UserId, SessionId, Guid.Empty,
                    String.Format("Event subscription for the data {0} already exists.", dataId), LogEventLevel.Information);
                return new Result();
            }
            else if(_eventSubscriptionDataId != Guid.Empty)
            {
                await UnsubscribeDataEvents("UnsubscribeDataVersionEvents",
                    _eventSubscriptionDataId).ConfigureAwait(false);
            }
            return await SubscribeDataEvents("SubscribeDataVersionEvents", dataId,
                dataVersionEventCallback).ConfigureAwait(false);
        }

        /// <summary>
        /// Unsubscribing only reaches the helper when dataId matches the stored subscription id.
        /// </summary>
        public async Task<IResult> UnsubscribeDataVersionEventsAsync(Guid dataId)
        {
            _logWriter.WriteDelimiter(UserId, SessionId, "UnsubscribeDataVersionEvents");
            // A mismatched id, including one that was never subscribed, is logged as information
            // and answered with a new Result. No remote call is made.
            if (_eventSubscriptionDataId != dataId)
            {
                _logWriter.WriteEvent(UserId, SessionId, Guid.Empty,
                    String.Format("No event subscriptions for the data {0} exist.", dataId), LogEventLevel.Information);
                return new Result();
            }
            return await UnsubscribeDataEvents("UnsubscribeDataVersionEvents", dataId).ConfigureAwait(false);            
        }

        /// <summary>
        /// Passes the test id, name, duration and sleep interval unchanged to StartTest and returns
        /// its result.
        /// </summary>
        public async Task<IStartTestResult> StartTestAsync(Guid testId, string testName, 
            TimeSpan testDuration, TimeSpan testSleep)
        {
            _logWriter.WriteDelimiter(UserId, SessionId, "StartTest");
            return await StartTest(testId, testName, testDuration, 
                testSleep).ConfigureAwait(false);
        }
    }
}
