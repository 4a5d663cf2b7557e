using System;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Defines user session related information.
    /// Before creating this object, check market instructions 
    /// at hand b) Implementation of Tekla single sign-on i.e. prompting user credentials.
    /// </summary>
    public interface IUserProfile
    {
        /// <summary>
        /// User's email address.
        /// This is primary key when registering user. Once registered cannot change. 
        /// </summary>
        string Email { get; set; }

        /// <summary>
        /// ATC unique user identifier. This must be validated to owner of the email.
        /// </summary>
        Guid AtcUserId { get; set; }

        /// <summary>
        /// Gets or sets the first name of the user.
        /// </summary>
        string FirstName { get; set; }

        /// <summary>
        /// Gets or sets the last name of the user.
        /// </summary>
        string LastName { get; set; }

        /// <summary>
        /// Gets or sets the company identifier.
        /// </summary>
        Guid CompanyId { get; set; }

        /// <summary>
        /// Gets or sets the name of the company.
        /// </summary>
        string CompanyName { get; set; }

        /// <summary>
        /// Gets or sets the country code of the user.
        /// </summary>
        string CountryCode { get; set; }
    }
}
