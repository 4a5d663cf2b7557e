/*
 * Identifies a user by one of three keys, each set by its own factory method. Each factory leaves
 * the other properties at their defaults, Guid.Empty or null.
 */
using System;

namespace Tekla.DataSharing.DataTransfer
{
    public class UserReference : IUserReference
    {
        public static UserReference CreateByUserId(Guid userId)
        {
            return new UserReference
            {
                UserId = userId,
            };
        }

        public static UserReference CreateByEmail(string email)
        {
            return new UserReference
            {
                Email = email,
            };
        }

        /// <summary>
        /// This form needs the company id alongside AtcUserId, and both are stored without checks.
        /// </summary>
        public static UserReference CreateByAtcUserId(Guid atcUserId, Guid companyId)
        {
            return new UserReference
            {
                AtcUserId = atcUserId,
                CompanyId = companyId,
            };
        }

        public Guid UserId { get; set; }

        public string Email { get; set; }

        public Guid AtcUserId { get; set; }

        public Guid CompanyId { get; set; }
    }
}
