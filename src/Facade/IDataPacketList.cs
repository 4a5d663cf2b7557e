using System.Collections.Generic;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Represents a list of <see cref="IDataPacket"/> objects.
    /// </summary>
    public interface IDataPacketList : IList<IDataPacket>
    {
    }
}
