/*
 * A query message that names a data item through both a Data object and a DataId.
 */
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IDataQuery : IQuery, IMessage
    {
        Data Data { get; set; }

        System.Guid DataId { get; set; }
    }
}
