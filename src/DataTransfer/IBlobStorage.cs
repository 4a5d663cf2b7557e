namespace Tekla.DataSharing.DataTransfer
{
  /// <summary>
  /// Interface for blob storage reference
  /// </summary>
  public interface IBlobStorage : IBaseObject
  {
    /// <summary>
    /// Blob storage type
    /// </summary>
    int BlobStorageType { get; set; }

    /// <summary>
    /// Blob storage location
    /// </summary>
    string BlobStorageLocation { get; set; }
  }
}
