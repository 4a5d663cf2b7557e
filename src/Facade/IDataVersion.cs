using System;
using System.Collections.Generic;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Represents a data version object. Each data version has a set of references to data packets.
    /// Supports metadata in form of key value pairs called <see cref="Tags"/>. 
    /// </summary>
    public interface IDataVersion : IHistoryObject
	{
        /// <summary>
        /// Gets the user defined tags holding metadata about the version.
        /// </summary>
        IDictionary<string, string> Tags { get; }
			
        /// <summary>
        /// The identifier of the Data this data version belongs to.
        /// </summary>
        Guid DataId { get; }
			
        /// <summary>
        /// Sequential increasing number of the data version object.
        /// </summary>
        int DataVersionNumber { get; }

        /// <summary>
        /// The full packet object.
        /// </summary>
        IFullDataPacket FullDataPacket { get; }

        /// <summary>
        /// The data change packet object.
        /// </summary>
        IDataChangePacket DataChangePacket { get; }
	}
}
