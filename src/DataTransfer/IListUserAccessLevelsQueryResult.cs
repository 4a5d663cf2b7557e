/*
 * A paged result for an object given by type and Guid. It holds a list of user access level
 * entries and a dictionary of users keyed by Guid.
 */
using System;
using System.Collections.Generic;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IListUserAccessLevelsQueryResult : IListQueryResult, IQueryResult, IMessage
    {
        ObjectType ObjectType { get; set; }

        Guid ObjectId { get; set; }

        List<UserAccessLevel> UserAccessLevelList { get; set; }

        Dictionary<Guid, User> Users { get; set; }
    }
}
