/*
 * Shared blob transfer state: a read-only blob id, the storage, a ContainerSas string and the last
 * exception.
 */
using System;

namespace Tekla.DataSharing.Facade
{
    public interface IBlobTransfer
    {
        Guid BlobId { get; }

        IBlobStorage BlobStorage { get; set; }

        string ContainerSas { get; set; }

        Exception LastException { get; set; }
    }
}
