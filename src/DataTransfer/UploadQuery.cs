/*
 * Upload request identified by a required non-empty UploadId. The data id, the packet, the content
 * info, the new and old content baseline dictionaries and the locking flag are all set through
 * properties and otherwise keep their defaults.
 */
using System;
using System.Collections.Generic;

namespace Tekla.DataSharing.DataTransfer
{
    public class UploadQuery : Query, IUploadQuery
    {
        public UploadQuery()
        {
        }
        
        public UploadQuery(string command, Guid uploadId, Guid id) : base(command, id)
        {
            if(uploadId == Guid.Empty) { throw new ArgumentNullException("uploadId"); }

            UploadId = uploadId;
        }

        public Guid UploadId { get; set; }
        public Guid DataId { get; set; }
        public UploadPacket UploadPacket { get; set; }
        public UploadContentInfo UploadContentInfo { get; set; }
        public Dictionary<string, string> NewContentBaselines { get; set; }
        public Dictionary<string, string> OldContentBaselines { get; set; }
        public bool UseDataLocking { get; set; }
    }
}
