namespace Tekla.DataSharing.Facade
{
    using System;
    using Tekla.DataSharing.DataTransfer;

    /// <summary>
    /// User access level for Data
    /// </summary>
    public class UserAccessLevel : BaseObject, IUserAccessLevel
    {
        /// <summary>
        /// Constructs User access level
        /// </summary>
        /// <param name="user">User</param>
        /// <param name="accessLevel">Access level</param>
        /// <param name="authorizationInfo">Authorization operation info</param>
        /// <param name="downloadInfo">Download info. If null Data not downloaded</param>
        /// <param name="uploadInfo">Upload info. If null Data not uploaded</param>
        /// <param name="id">ID</param>
        internal UserAccessLevel(IUser user, AccessLevel accessLevel, IOperationInfo authorizationInfo, IDownloadInfo downloadInfo,
            IUploadInfo uploadInfo, Guid id) : base(id)
        {
            // Only the user is required here. The authorization, download and upload infos may be
            // null, and a null download or upload info means the data was not downloaded or
            // uploaded.
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // The setters are internal, so callers outside the assembly can read these values but
            // cannot replace them after construction.
            this.User = user;
            this.AccessLevel = accessLevel;
            this.AuthorizationInfo = authorizationInfo;
            this.DownloadInfo = downloadInfo;
            this.UploadInfo = uploadInfo;
        }

        /// <summary>
        /// User
        /// </summary>
        public IUser User { get; internal set; }
        /// <summary>
        /// Access level
        /// </summary>
        public AccessLevel AccessLevel { get; internal set; }
        /// <summary>
        /// Authorization operation info
        /// </summary>
        public IOperationInfo AuthorizationInfo { get; internal set; }
        /// <summary>
        /// Download info. If null Data not downloaded
        /// </summary>
        public IDownloadInfo DownloadInfo { get; internal set; }
        /// <summary>
        /// Upload info. If null Data not uploaded
        /// </summary>
        public IUploadInfo UploadInfo { get; internal set; }
    }
}
