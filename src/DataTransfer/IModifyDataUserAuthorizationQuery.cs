/*
 * Sets the access level of one user, given by reference, on one data item.
 */
using System;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IModifyDataUserAuthorizationQuery : IQuery, IMessage
    {
        Guid DataId { get; set; }

        UserReference UserReference { get; set; }

        AccessLevel AccessLevel { get; set; }
    }
}
