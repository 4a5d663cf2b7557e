/*
 * Error codes in four numbered blocks: general failures from 0, an authentication token code at
 * 15, user session codes from 30 and argument checks from 600.
 */
namespace Tekla.DataSharing.Facade
{
    public enum DataSharingErrorCode
    {
        Ok = 0,
        /// <summary>
        /// Implicit numbering gives OperationFailed the value 1 and InsufficientServiceDiskSpace
        /// the value 7.
        /// </summary>
        OperationFailed,
        FacadeInitializationFailed,
        ClientVersionCheckFailed,
        ServiceConnectionTimeout,
        UploadTimerExpired,
        InsufficientClientDiskSpace,
        InsufficientServiceDiskSpace,
      
        AuthenticationTokenExpired = 15,

        /// <summary>
        /// Numbering continues from 30, so UserSessionContainsInvalidAuthorizationToken is 39.
        /// </summary>
        UserSessionNotConnected = 30,
        UserSessionConnectionNotOpened,
        UserSessionContainsInvalidAuthenticationToken,
        UserSessionExpired,
        UserSessionTimedOut,
        UserSessionForcedDisconnect,
        UserSessionNetworkFailure,
        UserSessionServiceUnavailable,
        UserSessionUserIsBlocked,
        UserSessionContainsInvalidAuthorizationToken,

        /// <summary>
        /// Numbered upward from 600, so ArgumentValueRequired is 601 and MaxFileNameLengthExceeded
        /// is 610.
        /// </summary>
        ArgumentError = 600,
        ArgumentValueRequired,
        MaxStringLengthExceeded,
        MaxNameLengthExceeded,
        MaxDescriptionLengthExceeded,
        MaxDataTypeLengthExceeded,
        MaxTagKeyLengthExceeded,
        MaxTagValueLengthExceeded,
        MaxTagsCountExceeded,
        MaxPagingTakeCountExceeded,
        MaxFileNameLengthExceeded,
    }
}
