/*
 * Gives any implementing object a long RecordNumber.
 */
namespace Tekla.DataSharing.DataTransfer
{
    public interface IDatabaseObject : IBaseObject
    {
        long RecordNumber { get; set; }
    }
}
