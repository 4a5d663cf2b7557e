namespace Tekla.DataSharing.Facade
{
    using System;

    /// <summary>
    /// User profile
    /// </summary>
    public class UserProfile : IUserProfile
    {
        /// <summary>
        /// Email
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// ATC user ID
        /// </summary>
        public Guid AtcUserId { get; set; }
        /// <summary>
        /// First name
        /// </summary>
        public string FirstName { get; set; }
        /// <summary>
        /// Last name
        /// </summary>
        public string LastName { get; set; }
        /// <summary>
        /// ATC company ID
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
    }
}
