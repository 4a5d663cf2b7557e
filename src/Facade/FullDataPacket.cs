/*
 * A concrete data packet built only inside the assembly, whose data and version ids are validated
 * by DataPacket.
 */
using System;

namespace Tekla.DataSharing.Facade
{
    public class FullDataPacket : DataPacket, IFullDataPacket
    {
        internal FullDataPacket(Guid dataId, Guid dataVersionId, Guid id)
            : base(dataId, dataVersionId, id)
        {
        }
    }
}
