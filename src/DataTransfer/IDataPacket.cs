/*
 * Describes one content packet: it points to its data item, version and content by Guid, and
 * records the content checksum and size, the source file name and a change set id.
 */
using System;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IDataPacket : IHistoryObject, IDatabaseObject, IBaseObject
    {
        Guid DataId { get; set; }

        Guid DataVersionId { get; set; }

        Guid DataContentId { get; set; }

        string DataContentChecksum { get; set; }

        long DataContentSize { get; set; }

        string OriginalFileName { get; set; }

        Guid ChangeSetId { get; set; }
    }
}
