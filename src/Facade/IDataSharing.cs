using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// A data sharing facade interface gives access to the data sharing service features related
    /// to the sharing and managing of the data.
    /// </summary>
	public interface IDataSharing
	{
		/// <summary>
		/// Updates the data. Used to update Data information such as a title or description.
		/// </summary>
		/// <param name="data">The data to update.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The updated Data.</returns>
        Task<IDataResult> UpdateDataAsync(IData data, CancellationToken cancellationToken = default(CancellationToken));

		/// <summary>
		/// Deletes the data by Id.
		/// </summary>
        /// <param name="dataId">The data identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Operation result.</returns>
        Task<IDataResult> DeleteDataAsync(Guid dataId, CancellationToken cancellationToken = default(CancellationToken));

		/// <summary>
		/// Uploads a new data item along with its first data version, FullDataPacket and
		/// associated data content. Notice that the given Data and IDataVersion object must
		/// have unique identifiers.
		/// </summary>
		/// <param name="uploadId">A unique identifier set for the upload to be identified in progress and completion callbacks.</param>
		/// <param name="data">The data object to be uploaded.</param>
		/// <param name="dataVersion">The first data version object to be uploaded.</param>
		/// <param name="useDataLocking">Defines robust data locking is used during the upload.</param>
		/// <param name="inputPath">Path to local folder containing all the content files to upload. The local folder must not be empty.</param>
		/// <param name="newContentBaselines">Optional new content baselines to override the old content baseline values.</param>
		/// <param name="progress">The progress provider.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="userObject">Defines user specific object which is transferred as is via the service</param>
        /// <returns>Operation result. Upload Id is same as the given upload Id.</returns>
        Task<IUploadResult> UploadFullDataAsync(Guid uploadId, IData data, IDataVersion dataVersion, bool useDataLocking, string inputPath, 
			IDictionary<string, string> newContentBaselines = null,
			IProgress<TransferProgressInfo> progress = null, 
			CancellationToken cancellationToken = default(CancellationToken), object userObject = null);

		/// <summary>
		/// Uploads new data version with full packet and associated content to an existing Data object.
		/// The underlying workflow creates a new data version and a full packet. It compares the packet difference
		/// between previous version and this version and generates and creates a change packet between them.
		/// </summary>
		/// <param name="uploadId">A unique identifier set for the upload to be identified in progress and completion callbacks.</param>
		/// <param name="dataVersion">The data version object to be uploaded.</param>
		/// <param name="previousDataVersionId">The identifier of the previous data version.</param>
		/// <param name="useDataLocking">Defines robust data locking is used during the upload.</param>
		/// <param name="inputPath">Path to local folder containing all the content files to upload. The local folder must not be empty.</param>
		/// <param name="newContentBaselines">Optional new content baselines to override the old content baseline values.</param>
		/// <param name="oldContentBaselines">Optional old content baselines to be compared for change in new content baselines.</param>
        /// <param name="progress">The progress provider.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="userObject">Defines user specific object which is transferred as is via the service</param>
        /// <returns>Operation result. Upload Id is same as the given upload Id.</returns>
        Task<IUploadResult> UploadDataVersionWithFullPacketAsync(Guid uploadId, IDataVersion dataVersion, 
			Guid previousDataVersionId, bool useDataLocking, string inputPath, 
			IDictionary<string, string> newContentBaselines = null,
			IDictionary<string, string> oldContentBaselines = null,
			IProgress<TransferProgressInfo> progress = null, CancellationToken cancellationToken = default(CancellationToken), object userObject = null);

		/// <summary>
		/// Uploads new data version with change packet and associated content to an existing Data object.
		/// </summary>
		/// <param name="uploadId">A unique identifier set for the upload to be identified in progress and completion callbacks.</param>
		/// <param name="dataVersion">The data version object to be uploaded.</param>
		/// <param name="previousDataVersionId">The identifier of the previous data version.</param>
		/// <param name="useDataLocking">Defines robust data locking is used during the upload.</param>
		/// <param name="inputPath">Path to local folder containing all the content files to upload. The local folder must not be empty.</param>
		/// <param name="newContentBaselines">Optional new content baselines to override the old content baseline values.</param>
		/// <param name="oldContentBaselines">Optional old content baselines to be compared for change in new content baselines.</param>
        /// <param name="progress">The progress provider.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="userObject">Defines user specific object which is transferred as is via the service</param>
        /// <returns>Operation result. Upload Id is same as the given upload Id.</returns>
        Task<IUploadResult> UploadDataVersionWithChangePacketAsync(Guid uploadId, IDataVersion dataVersion, 
			Guid previousDataVersionId, bool useDataLocking, string inputPath, 
			IDictionary<string, string> newContentBaselines = null,
			IDictionary<string, string> oldContentBaselines = null,
            IProgress<TransferProgressInfo> progress = null, CancellationToken cancellationToken = default(CancellationToken), object userObject = null);
		
		/// <summary>
		/// Uploads a new full packet to an existing Data object.
		/// </summary>
		/// <param name="uploadId">A unique identifier set for the upload to be identified in progress and completion callbacks.</param>
		/// <param name="dataId">The identifier of the Data object.</param>
		/// <param name="dataVersionId">The identifier of the data version object.</param>
		/// <param name="useDataLocking">Defines robust data locking is used during the upload.</param>
		/// <param name="inputPath">Path to local folder containing all the content files to upload. The local folder must not be empty.</param>
		/// <param name="newContentBaselines">Optional new content baselines to override the old content baseline values.</param>
        /// <param name="progress">The progress provider.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="userObject">Defines user specific object which is transferred as is via the service</param>
        /// <returns>Operation result. Upload Id is same as the given upload Id.</returns>
        Task<IUploadResult> UploadFullPacketToVersionAsync(Guid uploadId, Guid dataId, Guid dataVersionId, bool useDataLocking, string inputPath, 
			IDictionary<string, string> newContentBaselines = null,
            IProgress<TransferProgressInfo> progress = null, CancellationToken cancellationToken = default(CancellationToken), object userObject = null);
	}
}
