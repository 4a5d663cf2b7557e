/*
 * Identifies one uploaded content item by its upload, upload packet and content ids, with its
 * checksum and byte size. All of these are set inside the assembly after the object is created
 * with a given id.
 */
using System;
using Tekla.DataSharing.Facade;

namespace Tekla.DataSharing.Facade
{
    public class UploadContentInfo : BaseObject, IUploadContentInfo
    {
        internal UploadContentInfo(Guid id)
            : base(id)
        {
        }

        public Guid UploadId { get; internal set; }

        public Guid UploadPacketId { get; internal set; }

        public Guid DataContentId { get; internal set; }

        public string DataContentChecksum { get; internal set; }

        public long DataContentSize { get; internal set; }
    }
}
