// Stand-in for the blob storage library's transfer client. A container "SAS" here is the path of
// a folder of a file-system blob storage on this machine; a blob is a file in that folder.
namespace Tekla.DataSharing.BlobStorage
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using Tekla.DataSharing.BlobStorageFacade;

    /// <summary>
    /// Copies a blob between a stream and a container folder in chunks, reporting progress after
    /// each chunk.
    /// </summary>
    public class BlobStorageClient
    {
        private const int ChunkSize = 64 * 1024;

        public async Task UploadAsync(string containerSas, string blobName, Stream source, Guid transferId, Guid blobId, Action<BlobTransferProgressInfo> progress, object userObject, CancellationToken token)
        {
            Directory.CreateDirectory(containerSas);
            using (var target = new FileStream(Path.Combine(containerSas, blobName), FileMode.Create, FileAccess.Write))
            {
                await CopyAsync(source, target, source.Length, transferId, blobId, CacheType.StorageService, progress, userObject, token).ConfigureAwait(false);
            }
        }

        public async Task DownloadAsync(string containerSas, string blobName, Stream target, Guid transferId, Guid blobId, Action<BlobTransferProgressInfo> progress, object userObject, CancellationToken token)
        {
            var path = Path.Combine(containerSas ?? string.Empty, blobName);
            if (!File.Exists(path))
            {
                throw new BlobStorageException("Blob " + blobName + " does not exist.", BlobStorageErrorCode.DataBlobDoesNotExist);
            }

            using (var source = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                await CopyAsync(source, target, source.Length, transferId, blobId, CacheType.StorageService, progress, userObject, token).ConfigureAwait(false);
            }
        }

        private static async Task CopyAsync(Stream source, Stream target, long blobSize, Guid transferId, Guid blobId, CacheType cacheType, Action<BlobTransferProgressInfo> progress, object userObject, CancellationToken token)
        {
            var buffer = new byte[ChunkSize];
            long transferedBytes = 0;
            int read;
            do
            {
                token.ThrowIfCancellationRequested();
                read = await source.ReadAsync(buffer, 0, buffer.Length, token).ConfigureAwait(false);
                await target.WriteAsync(buffer, 0, read, token).ConfigureAwait(false);
                transferedBytes += read;
                if (progress != null && (read > 0 || transferedBytes == 0))
                {
                    progress(new BlobTransferProgressInfo(transferId, blobId, transferedBytes, blobSize, cacheType, userObject));
                }
            }
            while (read > 0);
        }
    }
}
