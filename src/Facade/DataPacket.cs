/*
 * An abstract base for content packets tied to a data item and one of its versions, carrying
 * content id, checksum, size, original file name and change set; DataChangePacket is the concrete
 * subclass declared here. Both constructors set the checksum to string.Empty. Only the id-taking
 * constructor validates the data and version ids.
 */
using System;

namespace Tekla.DataSharing.Facade
{
    public abstract class DataPacket : HistoryObject, IDataPacket
    {
        protected DataPacket()
        {
            DataContentChecksum = string.Empty;
        }

        /// <summary>
        /// An empty data id or version id throws ArgumentNullException. Content id, size and file
        /// name keep their defaults until assigned.
        /// </summary>
        protected DataPacket(Guid dataId, Guid dataVersionId, Guid id)
            : base(id)
        {
            if (dataId == Guid.Empty)
            {
                throw new ArgumentNullException("dataId");
            }

            if (dataVersionId == Guid.Empty)
            {
                throw new ArgumentNullException("dataVersionId");
            }

            DataId = dataId;
            DataVersionId = dataVersionId;

            DataContentChecksum = string.Empty;
        }

        public Guid DataId { get; internal set; }

        public Guid DataVersionId { get; internal set; }

        /// <summary>
        /// Id of the actual Data Packet Content 
        /// </summary>
        public Guid DataContentId { get; set; }

        public String DataContentChecksum { get; set; }

        /// <summary>
        /// Total Size in Bytes
        /// </summary>
        public long DataContentSize { get; set; }

        public String OriginalFileName { get; set; }

        
        #region IDataPacket
        /// <summary>
        /// Changeset ID groups content uploads
        /// 
        /// multiple data packets can have same ChangeSet Id
        /// </summary>
        public Guid ChangeSetId { get; internal set; }
        #endregion
    }

    public class DataChangePacket : DataPacket, IDataChangePacket
    {
        /// <summary>
        /// Leaves DataId and DataVersionId as Guid.Empty and generates a new id.
        /// </summary>
        internal DataChangePacket()
        {
        }

        internal DataChangePacket(Guid dataId, Guid dataVersionId, Guid id)
            : base(dataId, dataVersionId, id)
        {
        }
    }
}
