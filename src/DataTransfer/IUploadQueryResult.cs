/*
 * Answers an upload query with the upload id, a ContainerSas string, the resulting data item and
 * version, and a Guid-keyed user dictionary.
 */
using System;
using System.Collections.Generic;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IUploadQueryResult : IQueryResult, IMessage
    {
        Guid UploadId { get; set; }

        string ContainerSas { get; set; }

        Data Data { get; set; }

        DataVersion DataVersion { get; set; }

        Dictionary<Guid, User> Users { get; set; }
    }
}
