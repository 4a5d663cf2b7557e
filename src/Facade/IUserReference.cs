using System;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Interface for a reference to a user belonging to the Tekla user account system.
    /// </summary>
    public interface IUserReference
    {
        /// <summary>
        /// The Data Sharing Service unique user identifier.
        /// </summary>
        Guid UserId { get; }

        /// <summary>
        /// Unique email address of the user.
        /// </summary>
        string Email { get; }

        /// <summary>
        /// User identifier at the ATC. ATC is the Tekla authentication service.
        /// </summary>
        Guid AtcUserId { get; }

        /// <summary>
        /// User company identifier at the ATC. ATC is the Tekla authentication service.
        /// </summary>
        Guid CompanyId { get; }
    }
}
