namespace Tekla.DataSharing.DataTransfer
{
    using System;

    /// <summary>
    /// Change packet
    /// </summary>
    public class DataChangePacket : DataPacket, IDataChangePacket
    {
        /// <summary>
        /// Constructs a DataChangePacket
        /// </summary>
        public DataChangePacket()
        {
        }

        /// <summary>
        /// Constructs a DataChangePacket
        /// </summary>
        /// <param name="dataId">Data ID</param>
        /// <param name="dataVersionId">Data version ID</param>
        /// <param name="id">ID</param>
        public DataChangePacket(Guid dataId, Guid dataVersionId, Guid id) : base(dataId, dataVersionId, id)
        {
        }
    }
}
