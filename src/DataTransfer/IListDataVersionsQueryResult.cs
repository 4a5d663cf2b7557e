/*
 * A paged list result that carries data versions and a dictionary of users keyed by Guid.
 */
using System;
using System.Collections.Generic;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IListDataVersionsQueryResult : IListQueryResult, IQueryResult, IMessage
    {
        List<DataVersion> DataVersionList { get; set; }

        Dictionary<Guid, User> Users { get; set; }
    }
}
