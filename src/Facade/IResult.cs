using System;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Interface for result objects.
    /// </summary>
    public interface IResult : IBaseObject
    {
        /// <summary>
        /// Indicates if the operation was successful.
        /// </summary>
        bool Success { get; set; }

        /// <summary>
        /// An error message if operation in not successful.
        /// </summary>
        string ErrorMessage { get; set; }

        /// <summary>
        /// Error code of the service.
        /// </summary>
        ResultErrorCode ErrorCode { get; set; }

        /// <summary>
        /// Gets the message identifier in the service.
        /// </summary>
        Guid MessageId { get; set; }
    }
}
