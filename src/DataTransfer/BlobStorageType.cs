namespace Tekla.DataSharing.DataTransfer
{
    /// <summary>
    /// Storage backend kinds as they travel in BlobStorage.BlobStorageType; the values of the
    /// facade's BlobStorageType.
    /// </summary>
    public static class BlobStorageType
    {
        public const int NotDefined = 0;
        public const int AzureBlobStorage = 1;
        public const int LocalBlobStorage = 2;
        public const int FileSystemBlobStorage = 3;
    }
}
