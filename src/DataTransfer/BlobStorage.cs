/*
 * Pairs an integer storage type code with a location string; the parameterless constructor starts
 * from the NotDefined code and an empty location.
 */
namespace Tekla.DataSharing.DataTransfer
{
    public class BlobStorage : BaseObject, IBlobStorage
    {
        public BlobStorage()
        {
            // The namespace prefix is needed because, inside this class, the simple name
            // BlobStorageType refers to the int property rather than the type.
            BlobStorageType = DataTransfer.BlobStorageType.NotDefined;
            BlobStorageLocation = string.Empty;
        }

        public BlobStorage(int blobStorageType, string blobStorageLocation)
        {
            BlobStorageType = blobStorageType;
            BlobStorageLocation = blobStorageLocation;
        }

        public int BlobStorageType { get; set; }
        public string BlobStorageLocation { get; set; }
    }
}
