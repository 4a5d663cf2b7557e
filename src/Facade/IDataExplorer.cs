using System;
using System.Threading;
using System.Threading.Tasks;
using Tekla.DataSharing.BlobStorage;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// A data explorer facade interface gives access to the data sharing service
    /// features related to the exploration of the data. 
    /// </summary>
    /// <seealso cref="System.IDisposable" />
    public interface IDataExplorer : IDisposable
    {
        /// <summary>
        /// Gets the identifier of the domain this facade belongs to.
        /// See class <see cref="DomainIdentity"/> for defined identification values.
        /// </summary>
        string DomainIdentifier { get; }

        /// <summary>
        /// The version of the domain facade library.
        /// </summary>
        Version DomainFacadeVersion { get; }

        /// <summary>
        /// Gets or sets the callback method for log notifications.
        /// </summary>
        Action<ILogNotification> WriteLogCallback { get; set; }

        /// <summary>
        /// Gets the unique identifier of this data explorer instance.
        /// </summary>
        Guid ProcessId { get; }

        /// <summary>
        /// Gets or sets the default timeout in seconds for queries. Default is -1 (no timeout).
        /// If a query is taking longer than this timeout, an exception is raised. E.g., set to 30 if
        /// a maximum query duration of 30 seconds is desired.
        /// </summary>
        int DefaultQueryTimeoutSeconds { get; set; }

        /// <summary>
        /// Sends a message to the Data Sharing Service that returns back a status.
        /// Can be used to test the service communication channel.
        /// </summary>
        /// <param name="testMessage">The intented test message.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task&lt;ITestResult&gt;.</returns>
        Task<ITestResult> SendTestMessageAsync(string testMessage, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Sends the status info message to the different service(s).
        /// </summary>
        /// <param name="statusMessage">The status message.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task&lt;IResult&gt;.</returns>
		Task<IResult> SendStatusInfoAsync(string statusMessage, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets the list of Data associated with the current user. Contains only the defined information about each Data, not the Data packet.
        /// </summary>
        /// <param name="skip">Number of skipped items for paging functionality.</param>
        /// <param name="take">Maximum number of items to get for paging functionality.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>List of Data</returns>
		Task<IDataListResult> ListDataAsync(int skip, int take, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets the list of Data associated with the current user and with the specified data type. Contains only the defined information about 
        /// each Data, not the Data packet.
        /// </summary>
        /// <param name="dataType">Exact case-sensitive type of data to return. Acceptable values are *, %.</param>
        /// <param name="skip">Number of skipped items for paging functionality.</param>
        /// <param name="take">Maximum number of items to get for paging functionality.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>List of Data</returns>
		Task<IDataListResult> ListDataAsync(string dataType, int skip, int take, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets the list of Data associated with the current user and with the specified data type and tags. Contains only the defined 
        /// information about each Data, not the Data packet.
        /// </summary>
        /// <param name="dataType">Exact case-sensitive type of data to return. Acceptable values are *, %.</param>
        /// <param name="tagFilter">Extended Data Tag filter string. Filtering from left to right</param>
        /// <param name="skip">Number of skipped items for paging functionality.</param>
        /// <param name="take">Maximum number of items to get for paging functionality.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>List of Data</returns>
		Task<IDataListResult> ListDataAsync(string dataType, string tagFilter, int skip, int take, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets the data header information by Data Id.
        /// </summary>
        /// <param name="dataId">The data identifier.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Requested data</returns>
		Task<IDataResult> GetDataAsync(Guid dataId, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets the list of DataPacket header information by Data Id. Contains only the defined information about 
        /// each DataPacket, not the Data packet content.
        /// </summary>
        /// <param name="dataId">The data identifier.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>List of DataPackets</returns>
		Task<IDataVersionListResult> ListDataVersionsAsync(Guid dataId, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets the list of DataPacket header information by Data Id and baseline data version identifier. 
        /// Contains only the defined information about each DataPacket, not the Data packet content.
        /// </summary>
        /// <param name="dataId">The data identifier.</param>
        /// <param name="baselineDataVersionId">The baseline data version identifier.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>List of DataPackets</returns>
		Task<IDataVersionListResult> ListDataVersionsAsync(Guid dataId, Guid baselineDataVersionId, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets the list of DataPacket header information by Data Id and baseline data version identifier 
        /// and target data version identifier. Contains only the defined information about each DataPacket, 
        /// not the Data packet content.
        /// </summary>
        /// <param name="dataId">The data identifier.</param>
        /// <param name="baselineDataVersionId">The baseline data version identifier.</param>
        /// <param name="targetDataVersionId">The target data version identifier.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Task&lt;IDataVersionListResult&gt;.</returns>
		Task<IDataVersionListResult> ListDataVersionsAsync(Guid dataId, Guid baselineDataVersionId, Guid targetDataVersionId, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets the list of DataPacket header information by Data Id and baseline data version number. 
        /// Contains only the defined information about each DataPacket, not the Data packet content.
        /// </summary>
        /// <param name="dataId">The data identifier.</param>
        /// <param name="baselineDataVersionNumber">The baseline data version number.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>List of DataPackets</returns>
        Task<IDataVersionListResult> ListDataVersionsAsync(Guid dataId, int baselineDataVersionNumber, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets the list of DataPacket header information by Data Id and baseline data version number
        /// and target data version number. Contains only the defined information about each DataPacket, 
        /// not the Data packet content.
        /// </summary>
        /// <param name="dataId">The data identifier.</param>
        /// <param name="baselineDataVersionNumber">The baseline data version number.</param>
        /// <param name="targetDataVersionNumber">The target data version number.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Task&lt;IDataVersionListResult&gt;.</returns>
        Task<IDataVersionListResult> ListDataVersionsAsync(Guid dataId, int baselineDataVersionNumber, int targetDataVersionNumber, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets the data packet header information by Data Id and data packet identifier.
        /// </summary>
        /// <param name="dataId">The data identifier.</param>
        /// <param name="dataVersionId">The data version identifier.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Requested DataPacket</returns>
		Task<IDataVersionResult> GetDataVersionAsync(Guid dataId, Guid dataVersionId, CancellationToken cancellationToken = default(CancellationToken));
		
        /// <summary>
        /// Downloads the change packet file (contents) to the specified local folder from the blob storage.
        /// </summary>
        /// <param name="downloadId">The download identifier.</param>
        /// <param name="dataId">The data identifier.</param>
        /// <param name="baselineDataVersionId">The baseline data version identifier.</param>
        /// <param name="targetDataVersionId">The target data version identifier.</param>
        /// <param name="downloadFolder">The download folder.</param>
        /// <param name="packetDownloadedCallback">The packet downloaded callback.</param>
        /// <param name="progress">The progress.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="userObject">Defines user specific object which is transferred as is via the service</param>
        /// <returns>Task&lt;IDownloadResult&gt;.</returns>
        Task<IDownloadResult> DownloadChangePacketContentsAsync(Guid downloadId, Guid dataId, Guid baselineDataVersionId, Guid targetDataVersionId, 
			string downloadFolder, Action<IDownloadContext> packetDownloadedCallback, 
			IProgress<TransferProgressInfo> progress = null, CancellationToken cancellationToken = default(CancellationToken), object userObject = null);

        /// <summary>
        /// Downloads the change packet file (contents) to the specified local folder from the blob storage.
        /// </summary>
        /// <param name="downloadId">The download identifier.</param>
        /// <param name="dataId">The data identifier.</param>
        /// <param name="baselineDataVersionNumber">The baseline data version number.</param>
        /// <param name="targetDataVersionNumber">The target data version number.</param>
        /// <param name="downloadFolder">The download folder.</param>
        /// <param name="packetDownloadedCallback">The packet downloaded callback.</param>
        /// <param name="progress">The progress.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="userObject">Defines user specific object which is transferred as is via the service</param>
        /// <returns>Task&lt;IDownloadResult&gt;.</returns>
        Task<IDownloadResult> DownloadChangePacketContentsAsync(Guid downloadId, Guid dataId, int baselineDataVersionNumber, int targetDataVersionNumber, 
			string downloadFolder, Action<IDownloadContext> packetDownloadedCallback, 
			IProgress<TransferProgressInfo> progress = null, CancellationToken cancellationToken = default(CancellationToken), object userObject = null);

        /// <summary>
        /// Downloads the change packet file (contents) to the specified local folder from the blob storage.
        /// </summary>
        /// <param name="downloadId">The download identifier.</param>
        /// <param name="dataId">The data identifier.</param>
        /// <param name="baselineDataVersionId">The baseline data version identifier.</param>
        /// <param name="downloadFolder">The download folder.</param>
        /// <param name="packetDownloadedCallback">The packet downloaded callback.</param>
        /// <param name="progress">The progress.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="userObject">Defines user specific object which is transferred as is via the service</param>
        /// <returns>Task&lt;IDownloadResult&gt;.</returns>
        Task<IDownloadResult> DownloadChangePacketContentsAsync(Guid downloadId, Guid dataId, Guid baselineDataVersionId,
            string downloadFolder, Action<IDownloadContext> packetDownloadedCallback,
            IProgress<TransferProgressInfo> progress = null, CancellationToken cancellationToken = default(CancellationToken), object userObject = null);

        /// <summary>
        /// Downloads the change packet file (contents) to the specified local folder from the blob storage.
        /// </summary>
        /// <param name="downloadId">The download identifier.</param>
        /// <param name="dataId">The data identifier.</param>
        /// <param name="baselineDataVersionNumber">The baseline data version number.</param>
        /// <param name="downloadFolder">The download folder.</param>
        /// <param name="packetDownloadedCallback">The packet downloaded callback.</param>
        /// <param name="progress">The progress.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="userObject">Defines user specific object which is transferred as is via the service</param>
        /// <returns>Task&lt;IDownloadResult&gt;.</returns>
        Task<IDownloadResult> DownloadChangePacketContentsAsync(Guid downloadId, Guid dataId, int baselineDataVersionNumber,
            string downloadFolder, Action<IDownloadContext> packetDownloadedCallback,
            IProgress<TransferProgressInfo> progress = null, CancellationToken cancellationToken = default(CancellationToken), object userObject = null);

        /// <summary>
        /// Downloads the data packet file (contents) to the specified local folder from the blob storage.
        /// </summary>
        /// <param name="downloadId">The download identifier.</param>
        /// <param name="dataId">The data identifier.</param>
        /// <param name="targetDataVersionId">The target data version identifier.</param>
        /// <param name="downloadFolder">The download folder.</param>
        /// <param name="packetDownloadedCallback">The packet downloaded callback.</param>
        /// <param name="progress">The progress.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="userObject">Defines user specific object which is transferred as is via the service</param>
        /// <returns>Task&lt;IDownloadResult&gt;.</returns>
        Task<IDownloadResult> DownloadDataPacketContentsAsync(Guid downloadId, Guid dataId, Guid targetDataVersionId, 
			string downloadFolder, Action<IDownloadContext> packetDownloadedCallback, 
			IProgress<TransferProgressInfo> progress = null, CancellationToken cancellationToken = default(CancellationToken), object userObject = null);

        /// <summary>
        /// Downloads the data packet file (contents) to the specified local folder from the blob storage.
        /// </summary>
        /// <param name="downloadId">The download identifier.</param>
        /// <param name="dataId">The data identifier.</param>
        /// <param name="targetDataVersionNumber">The target data version number.</param>
        /// <param name="downloadFolder">The download folder.</param>
        /// <param name="packetDownloadedCallback">The packet downloaded callback.</param>
        /// <param name="progress">The progress.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="userObject">Defines user specific object which is transferred as is via the service</param>
        /// <returns>Task&lt;IDownloadResult&gt;.</returns>
        Task<IDownloadResult> DownloadDataPacketContentsAsync(Guid downloadId, Guid dataId, int targetDataVersionNumber, 
			string downloadFolder, Action<IDownloadContext> packetDownloadedCallback, 
			IProgress<TransferProgressInfo> progress = null, CancellationToken cancellationToken = default(CancellationToken), object userObject = null);

		/// <summary>
		/// Downloads the data packet content to the specified local folder from the blob storage.
		/// </summary>
		/// <param name="downloadId">The download identifier.</param>
		/// <param name="dataId">The data identifier.</param>
		/// <param name="downloadFolder">The download folder.</param>
		/// <param name="packetDownloadedCallback">The packet downloaded callback.</param>
		/// <param name="progress">The progress.</param>
		/// <param name="cancellationToken">The cancellation token.</param>
		/// <param name="userObject">Defines user specific object which is transferred as is via the service</param>
		/// <returns>Task&lt;IDownloadResult&gt;.</returns>
		Task<IDownloadResult> DownloadDataPacketContentsAsync(Guid downloadId, Guid dataId, 
			string downloadFolder, Action<IDownloadContext> packetDownloadedCallback, 
			IProgress<TransferProgressInfo> progress = null, CancellationToken cancellationToken = default(CancellationToken), object userObject = null);

        /// <summary>
        /// Subscribes data version events. A callback method is called each time new data version is uploaded.
        /// Note! This feature is not yet implemented. The callback method is never called.
        /// </summary>
        /// <param name="dataId">The data identifier.</param>
        /// <param name="dataVersionEventCallback">The data version event callback.</param>
        /// <returns>Task&lt;IResult&gt;.</returns>
		Task<IResult> SubscribeDataVersionEventsAsync(Guid dataId, Action<IDataVersionNotification> dataVersionEventCallback);

        /// <summary>
        /// Unsubscribes the data version events.
        /// Note! This feature is not yet implemented. 
        /// </summary>
        /// <param name="dataId">The data identifier.</param>
        /// <returns>Task&lt;IResult&gt;.</returns>
        Task<IResult> UnsubscribeDataVersionEventsAsync(Guid dataId);
	}
}
