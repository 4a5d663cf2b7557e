using System;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Defines message object related to an operation error.
    /// </summary>
    /// <seealso cref="Tekla.DataSharing.Facade.IBaseObject" />
    public interface IErrorResult : IBaseObject           
    {
        /// <summary>
        /// Error code belonging to a certain type.
        /// </summary>
        int ErrorCode { get; }

        /// <summary>
        /// Gets the type of the object.
        /// </summary>
        ObjectType ObjectType { get; }

        /// <summary>
        /// Entity Id of the object.
        /// </summary>
        Guid ObjectId { get; }

        /// <summary>
        /// UTC time of the operation.
        /// </summary>
        DateTime InfoTimeUtc { get; }

        /// <summary>
        /// Same Id as user.
        /// </summary>
        Guid InfoUserId { get; }

        /// <summary>
        /// User first name.
        /// </summary>
        string InfoUserFirstName { get; }

        /// <summary>
        /// User last name.
        /// </summary>
        string InfoUserLastName { get; }

        /// <summary>
        /// User email address.
        /// </summary>
        string InfoUserEmail { get; }

        /// <summary>
        /// Error message.
        /// </summary>
        string ErrorMessage { get; }
    }
}
