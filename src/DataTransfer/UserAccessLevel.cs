namespace Tekla.DataSharing.DataTransfer
{
    using System;

    /// <summary>
    /// User access level
    /// </summary>
    public class UserAccessLevel : BaseObject, IUserAccessLevel
    {
        /// <summary>
        /// Constructs a UserAccessLevel.
        /// </summary>
        public UserAccessLevel()
        {
        }

        /// <summary>
        /// Constructs a UserAccessLevel.
        /// </summary>
        /// <param name="user">User</param>
        /// <param name="accessLevel">Access level</param>
        /// <param name="authorizationInfo">Authorization info</param>
        /// <param name="downloadInfo">Download info. If null Data not downloaded.</param>
        /// <param name="uploadInfo">Upload info. If null Data not uploaded.</param>
        /// <param name="id">ID</param>
        public UserAccessLevel(User user, AccessLevel accessLevel, OperationInfo authorizationInfo,
            DownloadInfo downloadInfo, UploadInfo uploadInfo, Guid id) : base(id)
        {
            // The user and access level are required. The three info objects are optional, and a
            // null download or upload info means that action did not happen.
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // AccessLevel is a reference type wrapping an int EnumValue, so a null check is needed
            // here just as it is for the user.
            if (accessLevel == null)
            {
                throw new ArgumentNullException("accessLevel");
            }

            // Unlike the facade UserAccessLevel, these setters are public, so the values can be
            // replaced after construction.
            this.User = user;
            this.AccessLevel = accessLevel;
            this.AuthorizationInfo = authorizationInfo;
            this.DownloadInfo = downloadInfo;
            this.UploadInfo = uploadInfo;
        }

        /// <summary>
        /// User
        /// </summary>
        public User User { get; set; }
        /// <summary>
        /// Access level
        /// </summary>
        public AccessLevel AccessLevel { get; set; }
        /// <summary>
        /// Authorization operation info
        /// </summary>
        public OperationInfo AuthorizationInfo { get; set; }
        /// <summary>
        /// Download info. If null Data not downloaded
        /// </summary>
        public DownloadInfo DownloadInfo { get; set; }
        /// <summary>
        /// Upload info. If null Data not uploaded
        /// </summary>
        public UploadInfo UploadInfo { get; set; }
    }
}
