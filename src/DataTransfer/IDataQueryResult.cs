/*
 * Answers a data query with the Data object and a dictionary of users keyed by Guid.
 */
using System;
using System.Collections.Generic;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IDataQueryResult : IQueryResult, IMessage
    {
        Data Data { get; set; }

        Dictionary<Guid, User> Users { get; set; }
    }
}
