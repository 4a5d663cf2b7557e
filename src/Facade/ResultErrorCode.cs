namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Result error codes returned by the managed API.
    /// </summary>
    public enum ResultErrorCode : int
    {
        /// <summary>
        /// Operation successful.
        /// </summary>
        Ok = 0,

        /// <summary>
        /// Operation failed.
        /// </summary>
        OperationFailed = 1,

        // User errors
        /// <summary>
        /// 11 - Authentication failed.
        /// </summary>
        AuthenticationFailed = 11,

        /// <summary>
        /// 18 - User profile does not exist.
        /// </summary>
        UserProfileNotExists = 18,

        /// <summary>
        /// 19 - Email address is reserved.
        /// </summary>
        EmailAddressIsReserved = 19,

        /// <summary>
        /// 20 - Email address is not valid.
        /// </summary>
        EmailAddressIsNotValid = 20,
        
        // General errors
        /// <summary>
        /// 100 - Not authorized. Missing access level.
        /// </summary>
        NotAuthorized = 100,

        /// <summary>
        /// 101 - Object with given Id does not exist.
        /// </summary>
        ObjectNotExists = 101,

        // Upload errors
        /// <summary>
        /// 200 - Sharing rule conflict. Operation is not allowed by the sharing rules.
        /// </summary>
        SharingRuleConflict = 200,

        /// <summary>
        /// 202 - Data identifier is reserved.
        /// </summary>
        DataIdIsReserved = 202,

        /// <summary>
        /// 203 - Data version identifier is reserved.
        /// </summary>
        DataVersionIdIsReserved = 203,

        /// <summary>
        /// 204 - Data version already contains a full packet.
        /// </summary>
        FullDataPacketAlreadyExists = 204,

        /// <summary>
        /// 205 - Data version already contains a change packet.
        /// </summary>
        DataChangePacketAlreadyExists = 205,

        /// <summary>
        /// 207 - Maximum upload time exceeded. A precaution against infinitely running uploads.
        /// </summary>
        MaximumUploadTimeExceeded = 207,

        /// <summary>
        /// 208 - Maximum download time exceeded. A precaution against infinitely running downloads.
        /// </summary>
        MaximumDownloadTimeExceeded = 208,

        /// <summary>
        /// 209 - Identifier of the company is required in upload.
        /// </summary>
        CompanyIdRequired = 209,

        // Optimistic concurrency check errors
        /// <summary>
        /// 300 - Concurrency check failed. Used in optimistic concurrency mechanism that prevents
        /// overriding when multiple users are editing the same data.
        /// </summary>
        ConcurrencyCheckFailed = 300,

        /// <summary>
        /// 301 - Concurrent property update. Optimistic concurrency check error.
        /// </summary>
        ConcurrentPropertyUpdate = 301,

        /// <summary>
        /// 302 - Previous version check failed. Used in coherent data version releasing controlling.
        /// </summary>
        PreviousVersionCheckFailed = 302,

        /// <summary>
        /// 303 - Data is locked by another process.
        /// </summary>
        DataIsLockedByAnotherProcess = 303,

        /// <summary>
        /// 500 - Content check failed when uploading an empty packet when expecting content.
        /// </summary>
        ContentCheckFailed = 500,

		/// <summary>
		/// 501 - Required content baseline key not found.
		/// </summary>
		RequiredContentBaselineKeyNotFound = 501,

        /// <summary>
        /// 502 - Unknown content baseline key encountered when checking against required keys.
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
	}
}
