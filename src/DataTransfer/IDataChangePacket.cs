namespace Tekla.DataSharing.DataTransfer
{
    /// <summary>
    /// Change packet
    /// </summary>
    public interface IDataChangePacket : IDataPacket
    {
    }
}
