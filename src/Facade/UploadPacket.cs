/*
 * An internal container for one upload step: the upload id, the data and its tags, the version
 * with its tags and predecessor id, the packet, and blob storage. Every property is freely
 * settable and starts unset.
 */
using System;
using System.Collections.Generic;

namespace Tekla.DataSharing.Facade
{
    internal class UploadPacket : BaseObject, IUploadPacket
    {
        public UploadPacket()
        {
        }

        public UploadPacket(Guid id)
            : base(id)
        {
        }

        public Guid UploadId { get; set; }

        public IData Data { get; set; }

        public IDictionary<string, string> DataTags { get; set; }

        public IDataVersion DataVersion { get; set; }

        public Guid PreviousDataVersionId { get; set; }

        public IDictionary<string, string> DataVersionTags { get; set; }

        public IDataPacket DataPacket { get; set; }

        public IBlobStorage BlobStorage { get; set; }
    }
}
