/*
 * Holds a user's identity, company and country details, a pending flag, and UTC create and update
 * times. The parameterless constructor generates a new id; the other requires a non-empty one.
 */
using System;

namespace Tekla.DataSharing.Facade
{
    public class User : BaseObject, IUser
    {
        public User()
        {
        }

        public User(Guid id)
            : base(id)
        {
        }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public Guid CompanyId { get; set; }

        public String CompanyName { get; set; }

        public string CountryCode { get; set; }

        public Guid AtcUserId { get; set; }

        public bool IsPending { get; set; }

        public DateTime CreateTimeUtc { get; set; }

        public DateTime UpdateTimeUtc { get; set; }
    }
}
