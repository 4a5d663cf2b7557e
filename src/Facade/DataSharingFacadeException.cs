/*
 * An exception that carries a DataSharingErrorCode; the constructors that take no code default it
 * to OperationFailed.
 */
using System;

namespace Tekla.DataSharing.Facade
{
    public class DataSharingFacadeException : Exception
    {
        public DataSharingFacadeException()
        {
            ErrorCode = DataSharingErrorCode.OperationFailed;
        }

        public DataSharingFacadeException(string message) : base(message)
        {
            ErrorCode = DataSharingErrorCode.OperationFailed;
        }

        public DataSharingFacadeException(string message, DataSharingErrorCode errorCode) : base(message)
        {
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Keeps the causing exception as InnerException, so its details and stack trace stay
        /// reachable.
        /// </summary>
        public DataSharingFacadeException(string message, DataSharingErrorCode errorCode, Exception innerException) : base(message, innerException)
        {
            ErrorCode = errorCode;
        }
        public DataSharingErrorCode ErrorCode { get; set; }
    }
}
