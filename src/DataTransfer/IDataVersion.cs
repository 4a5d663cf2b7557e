/*
 * One numbered version of a data item, linked by DataId, with its own tags and slots for a full
 * data packet and a data change packet.
 */
using System;
using System.Collections.Generic;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IDataVersion : IHistoryObject, IDatabaseObject, IBaseObject
    {
        Dictionary<string, string> Tags { get; set; }

        Guid DataId { get; set; }

        int DataVersionNumber { get; set; }

        FullDataPacket FullDataPacket { get; set; }

        DataChangePacket DataChangePacket { get; set; }
    }
}
