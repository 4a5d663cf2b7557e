/*
 * Returns the data item and the user's resulting access level entry after an authorization change,
 * together with a Guid-keyed user dictionary.
 */
using System;
using System.Collections.Generic;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IModifyDataUserAuthorizationQueryResult : IQueryResult, IMessage
    {
        Data Data { get; set; }

        UserAccessLevel UserAccessLevel { get; set; }

        Dictionary<Guid, User> Users { get; set; }
    }
}
