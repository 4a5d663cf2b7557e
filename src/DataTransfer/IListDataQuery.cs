/*
 * A paged list query that carries a data type and a data id.
 */
using System;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IListDataQuery : IListQuery, IQuery, IMessage
    {
        string DataType { get; set; }

        Guid DataId { get; set; }
    }
}
