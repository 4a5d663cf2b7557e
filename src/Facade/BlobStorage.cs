/*
 * Describes where large content is stored: a storage type and a location string, both settable
 * only inside the assembly.
 */
namespace Tekla.DataSharing.Facade
{
    public class BlobStorage : BaseObject, IBlobStorage
    {
        public BlobStorage()
        {
            BlobStorageType = BlobStorageType.NotDefined;
            BlobStorageLocation = string.Empty;
        }

        public BlobStorage(BlobStorageType blobStorageType, string blobStorageLocation)
        {
            BlobStorageType = blobStorageType;
            // Null, empty or whitespace-only locations become string.Empty, so the property is
            // never null after either constructor.
            BlobStorageLocation = string.IsNullOrWhiteSpace(blobStorageLocation) ? string.Empty : blobStorageLocation;
        }

        public BlobStorageType BlobStorageType { get; internal set; }

        public string BlobStorageLocation { get; internal set; }
    }
}
