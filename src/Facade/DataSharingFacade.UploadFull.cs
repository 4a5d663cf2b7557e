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
        /// Uploads data packet to Tekla Model Sharing.
        /// </summary>
        /// <param name="uploadId">An upload ID to identify the upload. Unique for the lifetime of the facade client.</param>
        /// <param name="data">Data product to which the data version belongs</param>
        /// <param name="dataVersion">Data version that includes the new data packet and related metadata</param>
        /// <param name="useDataLocking">If true will lock a data for upload. Note that this disables parallel data uploads.</param>
        /// <param name="inputPath">File to upload</param>
        /// <param name="newContentBaselines">New content baseline per content type. If null, the content baseline remains unchanged.</param>
        /// <param name="progress">Upload progress, or null to ignore it</param>
        /// <param name="cancellationToken">Cancellation Token, or CancellationToken.None to prevent cancellation</param>
        /// <param name="userObject">On UploadSetResult this object is returned back in the UploadResult matching the identifier.</param>
        public async Task<IUploadResult> UploadFull(string command, Guid uploadId, IData data, IDataVersion dataVersion, bool useDataLocking, string inputPath,
                                                    IDictionary<string, string> newContentBaselines,
                                                    IProgress<TransferProgressInfo> progress, CancellationToken cancellationToken, object userObject)
        {
            // The result is created before the try so that a failure at any later step, including
            // argument checks, is recorded on it by HandleException and returned instead of
            // thrown.
            IUploadResult uploadResult = new UploadResult(this.Sync, uploadId);
            try
            {
                // CheckFacadeStatus reports a facade that cannot serve requests through the
                // result; when it does, the upload is skipped and that result is returned.
                CheckFacadeStatus(uploadResult);
                if (uploadResult.Success)
                {
                    // Argument checks throw inside the try, so callers see a failed result rather
                    // than an exception.
                    if (data == null)
                        throw new ArgumentNullException("data");

                    if (dataVersion == null)
                        throw new ArgumentNullException("dataVersion");

                    if (String.IsNullOrWhiteSpace(inputPath))
                        throw new ArgumentNullException("inputPath");

                    IBlobStorage blobStorage = data.BlobStorage;

                    _logWriter.WriteEvent(UserId, SessionId, Guid.Empty, string.Format("{0}: data {1}, data version {2}", command, data.Id, dataVersion.Id), LogEventLevel.Information);
                    // Tags on both the data and the data version are checked before any file is
                    // opened, so a rejected tag never leaves an open stream.
                    CheckDataTags(data);
                    CheckDataVersionTags(dataVersion);

                    // Each call gets a fresh packet ID, which also becomes the blob upload's ID;
                    // retrying the same file therefore produces a distinct packet.
                    FullDataPacket dataPacket = new FullDataPacket(data.Id, dataVersion.Id, Guid.NewGuid());
                    // Only the file name is kept, not the directory, so the local path is not sent
                    // with the packet.
                    dataPacket.OriginalFileName = new FileInfo(inputPath).Name;

                    UploadSet uploadSet = new UploadSet(Sync, uploadId, UserId);
                    uploadSet.UseDataLocking = useDataLocking;
                    uploadSet.NewContentBaselines = newContentBaselines;
                    uploadSet.Progress = progress;
                    uploadSet.CancellationToken = cancellationToken;
                    uploadSet.UserObject = userObject;

                    // The stream stays open until Upload completes, because the blob upload reads
                    // from it; disposing it earlier would cut the transfer short.
                    using (FileStream fileStream = new FileStream(inputPath, FileMode.Open, FileAccess.Read))
                    {
                        uploadSet.CombinedBlobSize += fileStream.Length;
                        uploadSet.BlobUpload = new BlobUpload(Sync, dataPacket.Id, uploadId)
                        {
                            Data = data as Data,
                            DataVersion = dataVersion as DataVersion,
                            DataPacket = dataPacket,
                            InputStream = fileStream,
                            BlobSize = fileStream.Length,
                            BlobStorage = blobStorage
                        };

                        await SendBeginAndUploadBlobs(uploadSet).ConfigureAwait(false);

                        if (uploadSet.UploadResult.Success)
                        {
                            // Version timestamps are cached only after a successful upload, so a
                            // failed or cancelled upload leaves the session cache unchanged.
                            foreach (Data d in uploadSet.UploadResult.DataList)
                            {
                                _sessionCache.AddOrUpdateVersionTimestamps(d);
                            }
                        }

                        // The result from the upload set replaces the initial one, so its success
                        // flag and data list reach the caller.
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
