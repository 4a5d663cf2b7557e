namespace Tekla.DataSharing.DataTransfer
{
    /// <summary>
    /// Full data packet
    /// </summary>
    public interface IFullDataPacket : IDataPacket
    {
    }
}
