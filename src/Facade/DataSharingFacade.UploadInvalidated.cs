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
        /// Uploads the data packet of an invalidated data version.
        /// </summary>
        /// <param name="uploadId">An identifier for the upload</param>
        /// <param name="dataId">ID of the data to which to upload a new invalidated data version</param>
        /// <param name="dataVersionId">The invalidated data version ID</param>
        /// <param name="useDataLocking">If true will lock a data for upload. Note that this disables parallel data uploads.</param>
        /// <param name="inputPath">File to retain as the data packet</param>
        /// <param name="newContentBaselines">New content baseline per content type. If null, the content baseline remains unchanged.</param>
        /// <param name="cancellationToken">Cancellation Token, or CancellationToken.None to prevent cancellation</param>
        /// <param name="progress">Upload progress, or null to ignore it</param>
        /// <param name="userObject">On UploadSetResult this object is returned back in the UploadResult matching the identifier.</param>
        public async Task<IUploadResult> UploadInvalidated(string command, Guid uploadId, Guid dataId, Guid dataVersionId, bool useDataLocking, string inputPath,
                                                           IDictionary<string, string> newContentBaselines,
                                                           IProgress<TransferProgressInfo> progress, CancellationToken cancellationToken, object userObject)
        {
            // The result is created before the try so that any failure is recorded on it and
            // returned rather than thrown.
            IUploadResult uploadResult = new UploadResult(this.Sync, uploadId);
            try
            {
                CheckFacadeStatus(uploadResult);
                if (uploadResult.Success)
                {
                    // Plain IDs are taken here instead of data objects; an empty GUID is treated
                    // as a missing argument.
                    if (dataId == Guid.Empty)
                        throw new ArgumentNullException("dataId");

                    if (dataVersionId == Guid.Empty)
                        throw new ArgumentNullException("dataVersionId");

                    if (String.IsNullOrWhiteSpace(inputPath))
                        throw new ArgumentNullException("inputPath");

                    // No tag checks run here, because no data or data version object is passed.
                    _logWriter.WriteEvent(UserId, SessionId, Guid.Empty, String.Format("{0}: data {1}, data version {2}", command, dataId, dataVersionId), LogEventLevel.Information);

                    // A full packet is built for the invalidated version; each call generates a
                    // fresh packet ID.
                    FullDataPacket dataPacket = new FullDataPacket(dataId, dataVersionId, Guid.NewGuid());
                    dataPacket.OriginalFileName = new FileInfo(inputPath).Name;

                    UploadSet uploadSet = new UploadSet(Sync, uploadId, UserId);
                    uploadSet.UseDataLocking = useDataLocking;
                    uploadSet.NewContentBaselines = newContentBaselines;
                    uploadSet.Progress = progress;
                    uploadSet.CancellationToken = cancellationToken;
                    uploadSet.UserObject = userObject;

                    // The stream must stay open until Upload completes, because the blob upload
                    // reads from it.
                    using (FileStream fileStream = new FileStream(inputPath, FileMode.Open, FileAccess.Read))
                    {
                        uploadSet.CombinedBlobSize += fileStream.Length;
                        // Only the packet, stream and size are set; no data, version or blob
                        // storage is attached, unlike the other upload methods.
                        uploadSet.BlobUpload = new BlobUpload(Sync, dataPacket.Id, uploadId)
                        {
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
