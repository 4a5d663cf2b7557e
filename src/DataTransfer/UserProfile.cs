/*
 * A plain settable bag of a user's profile fields with no validation, so any field may be null or
 * Guid.Empty.
 */
using System;

namespace Tekla.DataSharing.DataTransfer
{
    public class UserProfile : IUserProfile
    {
        public string Email { get; set; }

        public Guid AtcUserId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public Guid CompanyId { get; set; }

        public string CompanyName { get; set; }

        public string CountryCode { get; set; }
    }
}
