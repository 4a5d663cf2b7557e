using System;
using System.Threading;
using System.Threading.Tasks;

using Tekla.DataSharing.BlobStorage;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.Facade
{
    public sealed partial class DataSharingFacade :
        FeatureFacadeBase,
        IAuthentication,
        IAuthorization,
        IDataExplorer,
        IDataSharing,
        ITestApplication
    {
        /// <summary>
        /// Returns a list of the data objects
        /// </summary>
        /// <param name="skip">Number of results to skip from beginning of result set</param>
        /// <param name="take">Maximum number of results to return</param>
        /// <param name="cancellationToken">Token for cancel operation</param>
        /// <returns>A list containing the data objects</returns>
        public async Task<IDataListResult> ListDataAsync(int skip, int take, CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            // Each public entry point writes a delimiter keyed by user and session before
            // delegating, so log entries from the shared private overloads can be grouped per
            // call. The operation name given here and the one passed below must match for that
            // grouping to read correctly.
            _logWriter.WriteDelimiter(this.UserId, this.SessionId, "ListData");
            // Empty strings stand for "no filter" for both data type and tag, so this overload and
            // ListData(string.Empty, string.Empty, skip, take) send the same request.
            return await ExecuteListQueryAsync("ListData", string.Empty, string.Empty, skip, take, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns a list of the data objects
        /// </summary>
        /// <param name="dataType">Data type filter</param>
        /// <param name="skip">Number of results to skip from beginning of result set</param>
        /// <param name="take">Maximum number of results to return</param>
        /// <param name="cancellationToken">Token for cancel operation</param>
        /// <returns>A list containing the data objects</returns>
        public async Task<IDataListResult> ListDataAsync(string dataType, int skip, int take, CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            _logWriter.WriteDelimiter(this.UserId, this.SessionId, "ListData");
            // The tag filter is passed as string.Empty, so only the data type narrows the result
            // set; skip and take still page over the filtered list.
            return await ExecuteListQueryAsync("ListData", dataType, string.Empty, skip, take, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns a list of the data objects
        /// </summary>
        /// <param name="dataType">Data type filter</param>
        /// <param name="tagFilter">Tag filter</param>
        /// <param name="skip">Number of results to skip from beginning of result set</param>
        /// <param name="take">Maximum number of results to return</param>
        /// <param name="cancellationToken">Token for cancel operation</param>
        /// <returns>A list containing the data objects</returns>
        public async Task<IDataListResult> ListDataAsync(string dataType, string tagFilter, int skip, int take, CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            _logWriter.WriteDelimiter(this.UserId, this.SessionId, "ListData");
            return await ExecuteListQueryAsync("ListData", dataType, tagFilter, skip, take, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// All versions for the given data will be returned.
        /// </summary>
        /// <param name="dataId">Unique identifier of the data object</param>
        /// <param name="cancellationToken">Token for cancel operation</param>
        /// <returns>DataVersionListResult</returns>
        public async Task<IDataVersionListResult> ListDataVersionsAsync(Guid dataId, CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            _logWriter.WriteDelimiter(this.UserId, this.SessionId, "ListDataVersions");
            // Guid.Empty fills both baseline and target, which the private overload receives as
            // "no bound", so every version of the data object is listed.
            return await ExecuteListDataVersionsQueryAsync("ListDataVersions", dataId, Guid.Empty, Guid.Empty, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// All versions for the given data beginning from the given data version will be returned.
        /// </summary>
        /// <param name="dataId">Unique identifier of the data object</param>
        /// <param name="baselineDataVersionNumber">Number of a data version of the data object</param>
        /// <param name="cancellationToken">Token for cancel operation</param>
        /// <returns>DataVersionListResult</returns>
        public async Task<IDataVersionListResult> ListDataVersionsAsync(Guid dataId, int baselineDataVersionNumber, CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            _logWriter.WriteDelimiter(this.UserId, this.SessionId, "ListDataVersions");
            // The baseline number is passed with int.MaxValue as the target, so the listing runs
            // from the baseline with no upper bound unless versions are numbered above that value.
            return await ExecuteListDataVersionsQueryAsync("ListDataVersions", dataId, baselineDataVersionNumber, int.MaxValue, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// All versions for the given data beginning from the given data version will be returned.
        /// </summary>
        /// <param name="dataId">Unique identifier of the data object</param>
        /// <param name="baselineDataVersionId">Unique identifier of a data version of the data object</param>
        /// <param name="cancellationToken">Token for cancel operation</param>
        /// <returns>DataVersionListResult</returns>
        public async Task<IDataVersionListResult> ListDataVersionsAsync(Guid dataId, Guid baselineDataVersionId, CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            _logWriter.WriteDelimiter(this.UserId, this.SessionId, "ListDataVersions");
            // Only the target is Guid.Empty here, leaving the list open at the top end; the
            // id-based and number-based overloads mark an open end differently (Guid.Empty versus
            // int.MaxValue).
            return await ExecuteListDataVersionsQueryAsync("ListDataVersions", dataId, baselineDataVersionId, Guid.Empty, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// All versions for the given data between given data versions
        /// </summary>
        /// <param name="dataId">Unique identifier of the data object</param>
        /// <param name="baselineDataVersionId">Unique identifier of a data version of the data object</param>
        /// <param name="targetDataVersionId">Unique identifier of a data version of the data object</param>
        /// <param name="cancellationToken">Token for cancel operation</param>
        /// <returns>DataVersionListResult</returns>
        public async Task<IDataVersionListResult> ListDataVersionsAsync(Guid dataId, Guid baselineDataVersionId, Guid targetDataVersionId, CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            _logWriter.WriteDelimiter(this.UserId, this.SessionId, "ListDataVersions");
            return await ExecuteListDataVersionsQueryAsync("ListDataVersions", dataId, baselineDataVersionId, targetDataVersionId, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// All versions for the given data between given data versions
        /// </summary>
        /// <param name="dataId">Unique identifier of the data object</param>
        /// <param name="baselineDataVersionNumber">Number of a data version of the data object</param>
        /// <param name="targetDataVersionNumber">Number of a data version of the data object</param>
        /// <param name="cancellationToken">Token for cancel operation</param>
        /// <returns>DataVersionListResult</returns>
        public async Task<IDataVersionListResult> ListDataVersionsAsync(Guid dataId, int baselineDataVersionNumber, int targetDataVersionNumber, CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            _logWriter.WriteDelimiter(this.UserId, this.SessionId, "ListDataVersions");
            // Both bounds are version numbers here; the private overload receives them as given,
            // with no ordering check shown, so a baseline above the target is passed through
            // unchanged.
            return await ExecuteListDataVersionsQueryAsync("ListDataVersions", dataId, baselineDataVersionNumber, targetDataVersionNumber, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns all the data object information
        /// </summary>
        /// <param name="dataId">Unique identifier of the data object</param>
        /// <returns>IDataResult</returns>
        public async Task<IDataResult> GetDataAsync(Guid dataId, CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            _logWriter.WriteDelimiter(this.UserId, this.SessionId, "GetData");
            // The literal "GetData" labels the log entries of the shared overload; renaming the
            // public method without changing this string would leave the logs under the old name.
            return await ExecuteDataQueryAsync("GetData", dataId, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns all the data object version information
        /// </summary>
        /// <param name="dataId">Unique identifier of the data object</param>
        /// <param name="dataVersionId">Unique identifier of a data version of the data object</param>
        /// <returns>IDataVersionResult</returns>
        public async Task<IDataVersionResult> GetDataVersionAsync(Guid dataId, Guid dataVersionId, CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            _logWriter.WriteDelimiter(this.UserId, this.SessionId, "GetDataVersion");
            // As with GetData, the string names the operation for logging and the two ids are
            // passed through in the same order: data object first, then version.
            return await GetDataVersion("GetDataVersion", dataId, dataVersionId, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Provides change packet download service for the desktop users. Downloads all the changed objects between specified data versions.
        /// </summary>
        /// <param name="downloadId">Unique identifier for the download operation</param>
        /// <param name="dataId">Unique identifier for the data</param>
        /// <param name="baselineDataVersionId">Download data beginning from specified version</param>
        /// <param name="targetDataVersionId">Download data until and included specified version</param>
        /// <param name="downloadFolder">Absolute path where the package contents are saved</param>
        /// <param name="packetDownloadedCallback">Callback method to be called just after the package contents has been downloaded</param>
        /// <param name="progress">Object receiving report about operation progress</param>
        /// <param name="cancellationToken">Token for cancel operation</param>
        /// <param name="userObject">User-specified object send to report methods</param>
        /// <returns>DownloadResult</returns>
        public async Task<IDownloadResult> DownloadChangePacketContentsAsync(Guid downloadId, Guid dataId, Guid baselineDataVersionId, Guid targetDataVersionId, string downloadFolder, Action<IDownloadContext> packetDownloadedCallback, IProgress<TransferProgressInfo> progress = null, CancellationToken cancellationToken = default(CancellationToken), object userObject = null)
        {
            _logWriter.WriteDelimiter(this.UserId, this.SessionId, "DownloadChangePacketContents");
            // The operation name is passed down so the shared implementation logs under this
            // method's name. ConfigureAwait(false) keeps the continuation off the caller's
            // synchronization context, so a desktop UI thread blocking on the result does not
            // deadlock here. Unlike the listing methods, cancellationToken has no default, so
            // callers must always supply one.
            return await DownloadChangePacketContents("DownloadChangePacketContents", downloadId, dataId, baselineDataVersionId, targetDataVersionId, downloadFolder, packetDownloadedCallback, progress, cancellationToken, userObject).ConfigureAwait(false);
        }
    }
}
