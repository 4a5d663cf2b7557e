/*
 * Requests an upload of one data item. It holds the upload packet and content info, new and old
 * string-keyed content baselines, and a flag for whether data locking is used.
 */
using System;
using System.Collections.Generic;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IUploadQuery : IQuery, IMessage
    {
        Guid UploadId { get; set; }

        Guid DataId { get; set; }

        UploadPacket UploadPacket { get; set; }

        UploadContentInfo UploadContentInfo { get; set; }

        Dictionary<string, string> NewContentBaselines { get; set; }

        Dictionary<string, string> OldContentBaselines { get; set; }

        bool UseDataLocking { get; set; }
    }
}
