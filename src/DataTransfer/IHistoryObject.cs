/*
 * Adds a description and creation operation details to database objects.
 */
namespace Tekla.DataSharing.DataTransfer
{
    public interface IHistoryObject : IDatabaseObject, IBaseObject
    {
        string Description { get; set; }

        OperationInfo CreateInfo { get; set; }
    }
}
