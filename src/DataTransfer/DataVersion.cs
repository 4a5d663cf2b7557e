namespace Tekla.DataSharing.DataTransfer
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Data version
    /// </summary>
    public class DataVersion : HistoryObject, IDataVersion
    {
        /// <summary>
        /// Constructs a DataVersion
        /// </summary>
        public DataVersion()
        {
        }

        /// <summary>
        /// Constructs a DataVersion
        /// </summary>
        /// <param name="dataId">Data ID</param>
        /// <param name="id">ID</param>
        public DataVersion(Guid dataId, Guid id) : base(id)
        {
            // Only this constructor creates Tags. The parameterless constructor leaves Tags null,
            // so code using it must assign Tags before adding entries.
            if (dataId == Guid.Empty)
            {
                throw new ArgumentNullException("dataId");
            }
            this.DataId = dataId;
            // An empty tag dictionary lets version tags be added at once. DataVersionNumber stays
            // 0 until it is set.
            this.Tags = new Dictionary<string, string>();
        }

        /// <summary>
        /// Version tags
        /// </summary>
        public Dictionary<string, string> Tags { get; set; }
        /// <summary>
        /// Data ID
        /// </summary>
        public Guid DataId { get; set; }
        /// <summary>
        /// Data version number
        /// </summary>
        public int DataVersionNumber { get; set; }
        /// <summary>
        /// Full data packet
        /// </summary>
        public FullDataPacket FullDataPacket { get; set; }
        /// <summary>
        /// Data change packet
        /// </summary>
        public DataChangePacket DataChangePacket { get; set; }
    }
}
