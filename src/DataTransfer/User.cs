namespace Tekla.DataSharing.DataTransfer
{
    using System;

    /// <summary>
    /// User
    /// </summary>
    public class User : DatabaseObject, IUser
    {
        /// <summary>
        /// Constructs a User
        /// </summary>
        public User()
        {
        }

        /// <summary>
        /// Constructs a User
        /// </summary>
        /// <param name="id">ID</param>
        public User(Guid id) : base(id)
        {
        }

        /// <summary>
        /// First name
        /// </summary>
        public string FirstName { get; set; }
        /// <summary>
        /// Last name
        /// </summary>
        public string LastName { get; set; }
        /// <summary>
        /// Email address
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// Company ID
        /// </summary>
        public Guid CompanyId { get; set; }
        /// <summary>
        /// Company name
        /// </summary>
        public string CompanyName { get; set; }
        /// <summary>
        /// Country code
        /// </summary>
        public string CountryCode { get; set; }
        /// <summary>
        /// ATC User ID
        /// </summary>
        public Guid AtcUserId { get; set; }
        /// <summary>
        /// Is pending
        /// </summary>
        public bool IsPending { get; set; }
        /// <summary>
        /// Creation time in UTC ticks
        /// </summary>
        public long CreateTimeUtcTicks { get; set; }
        /// <summary>
        /// Latest update time in UTC ticks
        /// </summary>
        public long UpdateTimeUtcTicks { get; set; }

        /// <summary>
        /// Gets User reference
        /// </summary>
        /// <returns>User reference</returns>
        public UserReference GetReference()
        {
            // CreateByUserId throws when Id is an empty Guid, so a User that was built without an
            // id cannot produce a reference.
            var result = UserReference.CreateByUserId(this.Id);
            // AtcUserId and Email are copied too, so the reference carries every identifier the
            // user has. CompanyId is not copied and stays empty.
            result.AtcUserId = this.AtcUserId;
            result.Email = this.Email;

            return result;
        }
    }
}
