using System;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// The interface for an object containing user operation information.
    /// </summary>
    /// <seealso cref="Tekla.DataSharing.Facade.IBaseObject" />
    public interface IOperationInfo : IBaseObject
    {
        /// <summary>
        /// The user data object.
        /// </summary>
        IUser User { get; }

        /// <summary>
        /// The UTC time of the operation.
        /// </summary>
        DateTime TimeUtc { get; }
    }
}
