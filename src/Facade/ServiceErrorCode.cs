namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Error codes in the service API.
    /// </summary>
    public enum ServiceErrorCode : int
    {
        /// <summary>
        /// Operation successful.
        /// </summary>
        Ok = 0,

        /// <summary>
        /// Operation failed.
        /// </summary>
        OperationFailed = 1,

        /// <summary>
        /// Object such as Data, data version, data packet or content does not exist.
        /// </summary>
        ObjectNotExists = 2,

        /// <summary>
        /// The Facade API version is not compatible with the Service API version.
        /// </summary>
        ClientVersionCheckFailed = 3,

        // Session errors
        /// <summary>
        /// The authentication against Tekla Account Service fails.
        /// </summary>
        AuthenticationFailed = 11,

        /// <summary>
        /// User profile does not exist.
        /// </summary>
        UserProfileNotExists = 12,

        /// <summary>
        /// Email address is taken by an internal user.
        /// </summary>
        EmailAddressIsReserved = 13,

        /// <summary>
        /// Email address is not valid.
        /// </summary>
        EmailAddressIsNotValid = 14,

        /// <summary>
        /// The authentication token is expired. The proxy will usually take care of 
        /// this situation by re-trying the authentication
        /// </summary>
        AuthenticationTokenExpired = 15,
        
        // General errors
        /// <summary>
        /// Not authorized. User does not have the adequate access right to perform the operation.
        /// </summary>
        AuthorizationFailed = 100,

        // Upload errors
        /// <summary>
        /// Sharing rule conflict. Operation is not allowed by the sharing rules.
        /// </summary>
        SharingRuleConflict = 200,

        /// <summary>
        /// Data identifier is reserved.
        /// </summary>
        DataIdIsReserved = 202,

        /// <summary>
        /// Data version identifier is reserved.
        /// </summary>
        DataVersionIdIsReserved = 203,

        /// <summary>
        /// Data version already contains a full packet.
        /// </summary>
        FullDataPacketAlreadyExists = 204,

        /// <summary>
        /// Data version already contains a change packet.
        /// </summary>
        DataChangePacketAlreadyExists = 205,

        /// <summary>
        /// Upload timer expired. A precaution against infinitely running uploads.
        /// </summary>
        UploadTimerExpired = 206,

        /// <summary>
        /// Maximum upload time exceeded. A precaution against infinitely running uploads.
        /// </summary>
        MaximumUploadTimeExceeded = 207,

        /// <summary>
        /// Maximum download time exceeded. A precaution against infinitely running downloads.
        /// </summary>
        MaximumDownloadTimeExceeded = 208,

        /// <summary>
        /// Identifier of the company is required in upload.
        /// </summary>
        CompanyIdRequired = 209,

        // Optimistic concurrency check errors
        /// <summary>
        /// Concurrency check failed. Used in optimistic concurrency mechanism that prevents
        /// overriding when multiple users are editing the same data.
        /// </summary>
        ConcurrencyCheckFailed = 300,

        /// <summary>
        /// Concurrent property update. Optimistic concurrency check error.
        /// </summary>
        ConcurrentPropertyUpdate = 301,

        /// <summary>
        /// Previous version check failed. Used in coherent data version releasing controlling.
        /// </summary>
        PreviousVersionCheckFailed = 302,

        /// <summary>
        /// Data is locked by another process.
        /// </summary>
        DataIsLockedByAnotherProcess = 303,

        /// <summary>
        /// Content check failed when uploading an empty packet when expecting content.
        /// </summary>
        ContentCheckFailed = 500,

        /// <summary>
        /// Required content baseline key not found.
        /// </summary>
        RequiredContentBaselineKeyNotFound = 501,

        /// <summary>
        /// Unknown content baseline key encountered when checking against required keys.
        /// </summary>
        UnknownContentBaselineKeyFound = 502,

        /// <summary>
        /// 503 - Content baseline value check failed.
        /// </summary>
        ContentBaselineValueCheckFailed = 503,

        /// <summary>
        /// 504 - Maximum count of content baseline keys exceeded.
        /// </summary>
        ContentBaselineMaxKeyCountExceeded = 504,

        /// <summary>
        /// 505 - Maximum content baseline key length exceeded.
        /// </summary>
        ContentBaselineMaxKeyLengthExceeded = 505,

        /// <summary>
        /// 506 - Content baseline maximum value length exceeded.
        /// </summary>
        ContentBaselineMaxValueLengthExceeded = 506,

        // Argument errors
        /// <summary>
        /// Invalid or missing arguments.
        /// </summary>
        ArgumentError = 600,

        /// <summary>
        /// Null value is not allowed.
        /// </summary>
        ArgumentValueRequired = 601,

        /// <summary>
        /// Maximum string length exceeded.
        /// </summary>
        MaxStringLengthExceeded = 602,

        /// <summary>
        /// Maximum name length exceeded.
        /// </summary>
        MaxNameLengthExceeded = 603,

        /// <summary>
        /// Maximum description length exceeded.
        /// </summary>
        MaxDescriptionLengthExceeded = 604,

        /// <summary>
        /// Maximum data type length exceeded.
        /// </summary>
        MaxDataTypeLengthExceeded = 605,

        /// <summary>
        /// Maximum data tag key length exceeded.
        /// </summary>
        MaxTagKeyLengthExceeded = 606,

        /// <summary>
        /// Maximum data tag value length exceeded.
        /// </summary>
        MaxTagValueLengthExceeded = 607,

        /// <summary>
        /// Maximum data tags count exceeded.
        /// </summary>
        MaxTagsCountExceeded = 608,

        /// <summary>
        /// Maximum take item count exceeded.
        /// </summary>
        MaxPagingTakeCountExceeded = 609,

        /// <summary>
        /// 610 - Maximum file name length exceeded.
        /// </summary>
        MaxFileNameLengthExceeded = 610
    }
}
