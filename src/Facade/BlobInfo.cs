/*
 * Pairs a container Guid with a blob Guid, on top of the inherited Id.
 */
using System;

namespace Tekla.DataSharing.Facade
{
    public class BlobInfo : BaseObject
    {
        public Guid ContainerId { get; set; }

        public Guid BlobId { get; set; }
    }
}
