/*
 * A blob store's read-only type and location string, plus the inherited Id.
 */
namespace Tekla.DataSharing.Facade
{
    public interface IBlobStorage : IBaseObject
    {
        BlobStorageType BlobStorageType { get; }

        string BlobStorageLocation { get; }
    }
}
