/*
 * A paged query for user access levels on an object given by type and Guid, together with a user
 * reference.
 */
using System;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IListUserAccessLevelsQuery : IListQuery, IQuery, IMessage
    {
        UserReference UserReference { get; set; }

        ObjectType ObjectType { get; set; }

        Guid ObjectId { get; set; }
    }
}
