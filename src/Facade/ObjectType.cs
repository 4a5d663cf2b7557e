namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Enumeration for the different managed object types of the Facade API.
    /// </summary>
    public enum ObjectType : int
    {
        /// <summary>
        /// Unknown object type.
        /// </summary>
        Unknown = 0,           

        /// <summary>
        /// Data object. Main level object controlling the whole data transfer.
        /// </summary>
        Data = 1,

        /// <summary>
        /// Each data can have multiple versions of data with full or change packets and content holding
        /// the address for the data stored in the blob service.
        /// </summary>
        DataVersion = 2,

        /// <summary>
        /// Full or Change Datapacket belonging to a Data or DataVersion types.
        /// </summary>
        DataPacket = 3,

        /// <summary>
        /// Each datapacket holds an optional data content object containing the address for the 
        /// actual data stored in the blob service.
        /// </summary>
        DataPacketContent = 4,
    }
}
