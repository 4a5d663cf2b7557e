/*
 * A paged list result that holds data items and a dictionary of users keyed by Guid.
 */
using System;
using System.Collections.Generic;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IListDataQueryResult : IListQueryResult, IQueryResult, IMessage
    {
        List<Data> DataList { get; set; }

        Dictionary<Guid, User> Users { get; set; }
    }
}
