namespace Tekla.DataSharing.DataTransfer
{
    using System;

    /// <summary>
    /// Full data packet
    /// </summary>
    public class FullDataPacket : DataPacket, IFullDataPacket
    {
        /// <summary>
        /// Constructs a FullDataPacket
        /// </summary>
        public FullDataPacket()
        {
        }

        /// <summary>
        /// Constructs a FullDataPacket
        /// </summary>
        /// <param name="dataId">Data ID</param>
        /// <param name="dataVersionId">Data version ID</param>
        /// <param name="id">ID</param>
        public FullDataPacket(Guid dataId, Guid dataVersionId, Guid id) : base(dataId, dataVersionId, id)
        {
        }
    }
}
