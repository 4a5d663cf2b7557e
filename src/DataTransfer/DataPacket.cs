namespace Tekla.DataSharing.DataTransfer
{
    using System;

    /// <summary>
    /// Data or change packet
    /// </summary>
    public abstract class DataPacket : HistoryObject, IDataPacket
    {
        /// <summary>
        /// Constructs a DataPacket
        /// </summary>
        protected DataPacket()
        {
            // The parameterless path leaves DataId and DataVersionId as empty Guids. Only the
            // checksum gets an empty-string default.
            this.DataContentChecksum = string.Empty;
        }

        /// <summary>
        /// Constructs a DataPacket
        /// </summary>
        /// <param name="dataId">Data ID</param>
        /// <param name="dataVersionId">Data version ID</param>
        /// <param name="id">ID</param>
        protected DataPacket(Guid dataId, Guid dataVersionId, Guid id) : base(id)
        {
            // With an explicit id, a packet must belong to a real data item and version. An empty
            // Guid for either one is rejected as a null argument.
            if (dataId == Guid.Empty)
            {
                throw new ArgumentNullException("dataId");
            }

            if (dataVersionId == Guid.Empty)
            {
                throw new ArgumentNullException("dataVersionId");
            }

            this.DataId = dataId;
            this.DataVersionId = dataVersionId;
            // The checksum starts empty, not null, and is expected to hold hex digits once content
            // is known.
            this.DataContentChecksum = string.Empty;
        }

        /// <summary>
        /// Data ID
        /// </summary>
        public Guid DataId { get; set; }
        /// <summary>
        /// Data version ID
        /// </summary>
        public Guid DataVersionId { get; set; }
        /// <summary>
        /// Data content ID
        /// </summary>
        public Guid DataContentId { get; set; }
        /// <summary>
        /// Data content checksum (hex numbers)
        /// </summary>
        public string DataContentChecksum { get; set; }
        /// <summary>
        /// Data content size in bytes
        /// </summary>
        public long DataContentSize { get; set; }
        /// <summary>
        /// Original file name
        /// </summary>
        public string OriginalFileName { get; set; }
        /// <summary>
        /// Change set ID
        /// </summary>
        public Guid ChangeSetId { get; set; }
    }
}
