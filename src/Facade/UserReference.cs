namespace Tekla.DataSharing.Facade
{
    using System;

    /// <summary>
    /// User reference
    /// </summary>
    public class UserReference : IUserReference
    {
        /// <summary>
        /// Creates User Reference by User ID
        /// </summary>
        /// <param name="userId">User ID</param>
        /// <returns>User reference</returns>
        public static UserReference CreateByUserId(Guid userId)
        {
            // An empty Guid counts as a missing ID and is reported as a null argument, so the
            // reference always carries a usable user ID.
            if (userId == Guid.Empty)
            {
                throw new ArgumentNullException("userId");
            }

            // Only UserId is set. Email, AtcUserId and CompanyId keep their defaults, so a
            // consumer can tell which way the user is identified.
            return new UserReference
            {
                UserId = userId
            };
        }

        /// <summary>
        /// Creates User Reference by email
        /// </summary>
        /// <param name="email">Email</param>
        /// <returns>User reference</returns>
        public static UserReference CreateByEmail(string email)
        {
            // Whitespace-only emails are rejected along with null and empty ones, because such a
            // value could not identify anyone.
            if (string.IsNullOrWhiteSpace(email))
            {
                throw new ArgumentNullException("email");
            }

            return new UserReference
            {
                Email = email
            };
        }

        /// <summary>
        /// Creates User Reference by ATC user ID
        /// </summary>
        /// <param name="atcUserId">ATC user ID</param>
        /// <param name="companyId">ATC company ID</param>
        /// <returns>User reference</returns>
        public static UserReference CreateByAtcUserId(Guid atcUserId, Guid companyId)
        {
            // A connect account reference needs both IDs. Neither may be an empty Guid, and each
            // one is reported under its own parameter name.
            if (atcUserId == Guid.Empty)
            {
                throw new ArgumentNullException("atcUserId");
            }

            if (companyId == Guid.Empty)
            {
                throw new ArgumentNullException("companyId");
            }

            return new UserReference
            {
                AtcUserId = atcUserId,
                CompanyId = companyId
            };
        }

        /// <summary>
        /// User ID
        /// </summary>
        public Guid UserId { get; private set; }
        /// <summary>
        /// Email
        /// </summary>
        public string Email { get; internal set; }
        /// <summary>
        /// ATC user ID
        /// </summary>
        public Guid AtcUserId { get; internal set; }
        /// <summary>
        /// ATC company ID
        /// </summary>
        public Guid CompanyId { get; private set; }
    }
}
