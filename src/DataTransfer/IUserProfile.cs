/*
 * Read-only user profile fields; CompanyName is the one member that can also be set.
 */
using System;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IUserProfile
    {
        string Email { get; }

        Guid AtcUserId { get; }

        string FirstName { get; }

        string LastName { get; }

        Guid CompanyId { get; }

        string CompanyName { get; set; }

        string CountryCode { get; }
    }
}
