/*
 * A user record with names, email, company, country code, an AtcUserId, a pending flag, and create
 * and update times as UTC ticks.
 */
using System;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IUser : IDatabaseObject, IBaseObject
    {
        string FirstName { get; set; }

        string LastName { get; set; }

        string Email { get; set; }

        Guid CompanyId { get; set; }

        string CompanyName { get; set; }

        string CountryCode { get; set; }

        Guid AtcUserId { get; set; }

        bool IsPending { get; set; }

        long CreateTimeUtcTicks { get; set; }

        long UpdateTimeUtcTicks { get; set; }

        /// <summary>
        /// Returns a UserReference for this user, the type that authorization and access-level
        /// queries use to name a user.
        /// </summary>
        UserReference GetReference();
    }
}
