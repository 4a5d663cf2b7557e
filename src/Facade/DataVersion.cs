/*
 * One version of a data item: the owning data id, a version number, tags, and optional full and
 * change packets.
 */
using System;
using System.Collections.Generic;

namespace Tekla.DataSharing.Facade
{
    public class DataVersion : HistoryObject, IDataVersion
    {
        /// <summary>
        /// Rejects an empty data id. The version number stays 0 and both packets stay null until
        /// set internally.
        /// </summary>
        public DataVersion(Guid dataId, Guid id) : base(id)
        {
            if (dataId == Guid.Empty)
            {
                throw new ArgumentNullException("dataId");
            }

            DataId = dataId;

            Tags = new Dictionary<String, String>();
        }

        #region IHasTags
        public IDictionary<string, string> Tags { get; internal set; }
        #endregion

        #region IDataVersion

        public Guid DataId { get; internal set; }

        public Int32 DataVersionNumber { get; internal set; }
        #endregion

        #region Optional

        public IFullDataPacket FullDataPacket { get; internal set; }
        
        public IDataChangePacket DataChangePacket { get; internal set; }
        
        #endregion
    }
}
