using System;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Interface for user detailed information.
    /// </summary>
    public interface IUser : IBaseObject
    {
        /// <summary>
        /// Gets or sets the first name.
        /// </summary>
        string FirstName { get; set; }

        /// <summary>
        /// Gets or sets the last name.
        /// </summary>
        string LastName { get; set; }

        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        string Email { get; set; }

        /// <summary>
        /// Gets or sets the company identifier.
        /// </summary>
        Guid CompanyId { get; set; }

        /// <summary>
        /// Gets or sets the name of the Company.
        /// </summary>
        string CompanyName { get; set; }

		/// <summary>
		/// Gets or sets the country code of the user.
		/// </summary>
		string CountryCode { get; set; }

        /// <summary>
        /// Gets or sets the ATC user identifier.
        /// </summary>
        Guid AtcUserId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether user data is pending at the moment.
        /// </summary>
        /// <value>
        ///   <c>true</c> if it is; otherwise, <c>false</c>.
        /// </value>
        bool IsPending { get; set; }

        /// <summary>
        /// Gets or sets the creation time.
		/// Note! Not implemented yet.
        /// </summary>
        DateTime CreateTimeUtc { get; set; }

        /// <summary>
        /// Gets or sets the update time.
        /// Note! Not implemented yet.
        /// </summary>
        DateTime UpdateTimeUtc { get; set; }
    }
}
