// Stand-in for the blob storage library's facade types: the progress report, the exception and
// the enums that the data sharing facade reads. Only the members it uses.
namespace Tekla.DataSharing.BlobStorageFacade
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Where a downloaded blob came from.
    /// </summary>
    public enum CacheType
    {
        NotDefined = 0,
        LocalFolder,
        CacheService,
        StorageService,
    }

    /// <summary>
    /// Why a blob transfer failed.
    /// </summary>
    public enum BlobStorageErrorCode
    {
        Ok = 0,
        ConnectionTimeout,
        InsufficientClientDiskSpace,
        InsufficientServiceDiskSpace,
        NotAuthorized,
        DataBlobDoesNotExist,
        UploadAccessTimeExpired,
        UploadTimeExpired,
        DownloadTimeExpired,
    }

    /// <summary>
    /// A failed blob transfer.
    /// </summary>
    public class BlobStorageException : Exception
    {
        public BlobStorageException(string message, BlobStorageErrorCode errorCode, Exception innerException = null)
            : base(message, innerException)
        {
            ErrorCode = errorCode;
        }

        public BlobStorageErrorCode ErrorCode { get; private set; }
    }

    /// <summary>
    /// Progress of one blob transfer.
    /// </summary>
    public class BlobTransferProgressInfo : ProgressChangedEventArgs
    {
        public BlobTransferProgressInfo(Guid transferId, Guid blobId, long transferedBytes, long blobSize, CacheType cacheType, object userObject)
            : base(blobSize == 0 ? 100 : (int)(100 * transferedBytes / blobSize), userObject)
        {
            TransferId = transferId;
            BlobId = blobId;
            TransferedBytes = transferedBytes;
            BlobSize = blobSize;
            CacheType = cacheType;
            UserObject = userObject;
        }

        public Guid TransferId { get; private set; }

        public Guid BlobId { get; private set; }

        public long TransferedBytes { get; private set; }

        public long BlobSize { get; private set; }

        public CacheType CacheType { get; private set; }

        public object UserObject { get; private set; }
    }
}
