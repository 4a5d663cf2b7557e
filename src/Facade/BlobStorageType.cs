/*
 * Kinds of blob storage; 0 means not defined, and the rest count up from 1 to 3.
 */
namespace Tekla.DataSharing.Facade
{
    public enum BlobStorageType
    {
        NotDefined = 0,
        AzureBlobStorage,
        LocalBlobStorage,
        FileSystemBlobStorage,
    }
}
