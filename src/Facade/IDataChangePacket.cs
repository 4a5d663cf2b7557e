namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Represents a data change packet: the changes of a data version to the previous one.
    /// </summary>
    public interface IDataChangePacket : IDataPacket
    {
    }
}
