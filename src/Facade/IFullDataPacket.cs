namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Represents a full data packet: the whole content of a data version.
    /// </summary>
    public interface IFullDataPacket : IDataPacket
    {
    }
}
