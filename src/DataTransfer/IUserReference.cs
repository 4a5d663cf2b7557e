/*
 * Names a user by id, email, AtcUserId and company id.
 */
using System;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IUserReference
    {
        Guid UserId { get; set; }

        string Email { get; set; }

        Guid AtcUserId { get; set; }

        Guid CompanyId { get; set; }
    }
}
