using System.Collections.Generic;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// List of <see cref="IDataPacket"/> objects.
    /// </summary>
    public class DataPacketList : List<IDataPacket>, IDataPacketList
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        internal DataPacketList()
        {
        }

        /// <summary>
        /// Constructor that fills the list from a download query result.
        /// </summary>
        internal DataPacketList(DataTransfer.IDownloadQueryResult queryResult)
        {
            // Each packet resolves its creator through the users returned in the same query
            // result. A null query result throws NullReferenceException.
            foreach (var dataPacket in queryResult.DataPackets)
            {
                Add(DtToDsTypesFactory.CreateDataPacket(dataPacket, queryResult.Users));
            }
        }
    }
}
