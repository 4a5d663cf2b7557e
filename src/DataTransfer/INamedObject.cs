/*
 * Adds a name, update operation details and a byte-array version timestamp to history objects.
 */
namespace Tekla.DataSharing.DataTransfer
{
    public interface INamedObject : IHistoryObject, IDatabaseObject, IBaseObject
    {
        string Name { get; set; }

        OperationInfo UpdateInfo { get; set; }

        byte[] VersionTimestamp { get; set; }
    }
}
