/*
 * Reports a named service's version, address and error state. The constructor rejects a blank name
 * and starts ErrorCode at Ok, while version, address and message stay null until set.
 */
using System;
using Tekla.DataSharing.Facade;

namespace Tekla.DataSharing.Facade
{
    public class ServiceStatus : BaseObject, IServiceStatus
    {
        public ServiceStatus(String serviceName)
        {
            if (string.IsNullOrWhiteSpace(serviceName))
            {
                throw new ArgumentNullException("serviceName");
            }

            ServiceName = serviceName;
            ErrorCode = ResultErrorCode.Ok;
        }

        public string ServiceName { get; set; }

        public string ServiceVersion { get; set; }

        public string ServiceAddress { get; set; }

        public ResultErrorCode ErrorCode { get; set; }

        public string ErrorMessage { get; set; }
    }
}
