using System;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Defines the status of a certain service. Used when a service returns message
    /// to know the successfulness of the operation.
    /// </summary>
    /// <seealso cref="Tekla.DataSharing.Facade.IBaseObject" />
    public interface IServiceStatus : IBaseObject
    {
        /// <summary>
        /// Name of the service.
        /// </summary>
        string ServiceName { get; set; }

        /// <summary>
        /// Version of the service.
        /// </summary>
        string ServiceVersion { get; set; }

        /// <summary>
        /// Gets the service address.
        /// </summary>
        string ServiceAddress { get; set; }

        /// <summary>
        /// Service operation error code.
        /// </summary>
        ResultErrorCode ErrorCode { get; set; }
        
        /// <summary>
        /// Service operation error message.
        /// </summary>
        string ErrorMessage { get; set; }
    }
}
