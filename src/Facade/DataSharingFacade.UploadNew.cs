using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using Tekla.DataSharing.BlobStorage;
using Tekla.DataSharing.DataTransfer;

namespace Tekla.DataSharing.Facade
{
    public sealed partial class DataSharingFacade
    {
        /// <summary>
        /// Uploads new full data packet to Tekla Model Sharing.
        /// </summary>
        /// <param name="uploadId">An upload ID to identify the upload. Unique for the lifetime of the facade client.</param>
        /// <param name="dataVersion">Data version that includes the new data packet and related metadata.</param>
        /// <param name="previousDataVersionId">Previous data version ID</param>
        /// <param name="useDataLocking">If true will lock a data for upload. Note that this disables parallel data uploads.</param>
        /// <param name="inputPath">File to upload</param>
        /// <param name="newContentBaselines">New content baseline per content type. If null, the content baseline remains unchanged.</param>
        /// <param name="oldContentBaselines">Old content baseline per content type.</param>
        /// <param name="cancellationToken">Cancellation Token, or CancellationToken.None to prevent cancellation</param>
        /// <param name="progress">Upload progress, or null to ignore it</param>
        /// <param name="userObject">On UploadSetResult this object is returned back in the UploadResult matching the identifier.</param>
        public async Task<IUploadResult> UploadNew(string command, Guid uploadId, IDataVersion dataVersion, Guid previousDataVersionId, bool useDataLocking,
                                                   string inputPath,
                                                   IDictionary<string, string> newContentBaselines,
                                                   IDictionary<string, string> oldContentBaselines,
                                                   IProgress<TransferProgressInfo> progress, CancellationToken cancellationToken, object userObject)
        {
            // The result is created before the try so that HandleException can record any failure
            // on it, and the caller always gets a result instead of an exception.
            IUploadResult uploadResult = new UploadResult(this.Sync, uploadId);
            try
            {
                // When the facade status check fails, the upload is skipped and the result from
                // that check is returned.
                CheckFacadeStatus(uploadResult);
                if (uploadResult.Success)
                {
                    if (dataVersion == null)
                        throw new ArgumentNullException("dataVersion");

                    // An empty previous version ID is reported as a null argument; a new version
                    // must name the version it follows.
                    if (previousDataVersionId == Guid.Empty)
                        throw new ArgumentNullException("previousDataVersionId");

                    if (String.IsNullOrWhiteSpace(inputPath))
                        throw new ArgumentNullException("inputPath");

                    // Unlike UploadFull, there is no IData argument; the data ID comes from the
                    // data version itself.
                    _logWriter.WriteEvent(UserId, SessionId, Guid.Empty, String.Format("{0}: data {1}, data version {2}", command, dataVersion.DataId, dataVersion.Id), LogEventLevel.Information);

                    // Only the data version's tags are checked here, because no data object is
                    // passed.
                    CheckDataVersionTags(dataVersion);

                    // The packet gets a fresh ID on every call; that ID also identifies the blob
                    // upload below.
                    FullDataPacket dataPacket = new FullDataPacket(dataVersion.DataId, dataVersion.Id, Guid.NewGuid());
                    dataPacket.OriginalFileName = new FileInfo(inputPath).Name;

                    UploadSet uploadSet = new UploadSet(Sync, uploadId, UserId);
                    uploadSet.UseDataLocking = useDataLocking;
                    uploadSet.NewContentBaselines = newContentBaselines;
                    // The old baselines are passed along with the new ones, unlike UploadFull,
                    // which sets only the new baselines.
                    uploadSet.OldContentBaselines = oldContentBaselines;
                    uploadSet.Progress = progress;
                    uploadSet.CancellationToken = cancellationToken;
                    uploadSet.UserObject = userObject;

                    // The stream must remain open until Upload finishes, since the blob upload
                    // reads from it.
                    using (FileStream fileStream = new FileStream(inputPath, FileMode.Open, FileAccess.Read))
                    {
                        uploadSet.CombinedBlobSize += fileStream.Length;
                        // No BlobStorage is set here, unlike UploadFull, where it is taken from
                        // the data object.
                        uploadSet.BlobUpload = new BlobUpload(Sync, dataPacket.Id, uploadId)
                                               {
                                                   DataVersion = dataVersion as DataVersion,
                                                   PreviousDataVersionId = previousDataVersionId,
                                                   DataPacket = dataPacket,
                                                   InputStream = fileStream,
                                                   BlobSize = fileStream.Length
                                               };

                        await SendBeginAndUploadBlobs(uploadSet).ConfigureAwait(false);

                        // The session cache is not updated here, unlike UploadFull, which
                        // refreshes version timestamps after success.
                        uploadResult = uploadSet.UploadResult;
                    }
                }
            }
            catch (Exception exc)
            {
                HandleException(command, exc, uploadResult);
            }

            return uploadResult;
        }

        /// <summary>
        /// Uploads new data packet to Tekla Model Sharing.
        /// </summary>
        /// <param name="uploadId">An upload ID to identify the upload. Unique for the lifetime of the facade client.</param>
        /// <param name="dataVersion">Data version that includes the new data packet and related metadata.</param>
        /// <param name="previousDataVersionId">Previous data version ID</param>
        /// <param name="useDataLocking">If true will lock a data for upload. Note that this disables parallel data uploads.</param>
        /// <param name="inputPath">File to upload</param>
        /// <param name="newContentBaselines">New content baseline per content type. If null, the content baseline remains unchanged.</param>
        /// <param name="oldContentBaselines">Old content baseline per content type.</param>
        /// <param name="cancellationToken">Cancellation Token, or CancellationToken.None to prevent cancellation</param>
        /// <param name="progress">Upload progress, or null to ignore it</param>
        /// <param name="userObject">On UploadSetResult this object is returned back in the UploadResult matching the identifier.</param>
        public async Task<IUploadResult> UploadDataChanges(string command, Guid uploadId, IDataVersion dataVersion, Guid previousDataVersionId, bool useDataLocking,
                                                           string inputPath,
                                                           IDictionary<string, string> newContentBaselines,
                                                           IDictionary<string, string> oldContentBaselines,
                                                           IProgress<TransferProgressInfo> progress, CancellationToken cancellationToken, object userObject)
        {
            // The result is created before the try so that every failure is reported through it
            // rather than thrown to the caller.
            IUploadResult uploadResult = new UploadResult(this.Sync, uploadId);
            try
            {
                CheckFacadeStatus(uploadResult);
                if (uploadResult.Success)
                {
                    if (dataVersion == null)
                        throw new ArgumentNullException("dataVersion");

                    // An empty previous version ID fails as a null argument; a change set has to
                    // apply to an earlier version.
                    if (previousDataVersionId == Guid.Empty)
                        throw new ArgumentNullException("previousDataVersionId");

                    if (String.IsNullOrWhiteSpace(inputPath))
                        throw new ArgumentNullException("inputPath");

                    _logWriter.WriteEvent(UserId, SessionId, Guid.Empty, String.Format("{0}: data {1}, data version {2}", command, dataVersion.DataId, dataVersion.Id), LogEventLevel.Information);

                    // Only the data version's tags are checked, because no data object is passed.
                    CheckDataVersionTags(dataVersion);

                    // This differs from UploadNew only in the packet type: a DataChangePacket
                    // marks the file as a change set, not a full copy.
                    DataChangePacket dataPacket = new DataChangePacket(dataVersion.DataId, dataVersion.Id, Guid.NewGuid());
                    dataPacket.OriginalFileName = new FileInfo(inputPath).Name;

                    UploadSet uploadSet = new UploadSet(Sync, uploadId, UserId);
                    uploadSet.UseDataLocking = useDataLocking;
                    uploadSet.NewContentBaselines = newContentBaselines;
                    uploadSet.OldContentBaselines = oldContentBaselines;
                    uploadSet.Progress = progress;
                    uploadSet.CancellationToken = cancellationToken;
                    uploadSet.UserObject = userObject;

                    // The stream must stay open until Upload completes, because the blob upload
                    // reads from it.
                    using (FileStream fileStream = new FileStream(inputPath, FileMode.Open, FileAccess.Read))
                    {
                        uploadSet.CombinedBlobSize += fileStream.Length;
                        uploadSet.BlobUpload = new BlobUpload(Sync, dataPacket.Id, uploadId)
                                               {
                                                   DataVersion = dataVersion as DataVersion,
                                                   PreviousDataVersionId = previousDataVersionId,
                                                   DataPacket = dataPacket,
                                                   InputStream = fileStream,
                                                   BlobSize = fileStream.Length
                                               };

                        await SendBeginAndUploadBlobs(uploadSet).ConfigureAwait(false);

                        uploadResult = uploadSet.UploadResult;
                    }
                }
            }
            catch (Exception exc)
            {
                HandleException(command, exc, uploadResult);
            }

            return uploadResult;
        }
    }
}
