namespace Tekla.DataSharing.DataTransfer
{
    using System;

    /// <summary>
    /// Data access level
    /// </summary>
    public class DataAccessLevel : BaseObject, IDataAccessLevel
    {
        /// <summary>
        /// Constructs a DataAccessLevel.
        /// </summary>
        public DataAccessLevel()
        {
        }

        /// <summary>
        /// Constructs a DataAccessLevel.
        /// </summary>
        /// <param name="data">Data</param>
        /// <param name="user">User</param>
        /// <param name="accessLevel">Access level</param>
        /// <param name="authorizationInfo">Authorization info</param>
        /// <param name="downloadInfo">Download info. If null Data not downloaded.</param>
        /// <param name="uploadInfo">Upload info. If null Data not uploaded.</param>
        /// <param name="id">ID</param>
        public DataAccessLevel(Data data, User user, AccessLevel accessLevel, OperationInfo authorizationInfo,
            DownloadInfo downloadInfo, UploadInfo uploadInfo, Guid id) : base(id)
        {
            // Data, user and access level are required, and each throws under its own parameter
            // name. Authorization, download and upload infos may be null.
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // AccessLevel is a class, not an enum, so a null value can reach here and is rejected.
            if (accessLevel == null)
            {
                throw new ArgumentNullException("accessLevel");
            }

            // The given objects are stored as they are, so later changes to them show through this
            // instance.
            this.Data = data;
            this.User = user;
            this.AccessLevel = accessLevel;
            this.AuthorizationInfo = authorizationInfo;
            // A null download info means the data was not downloaded, and a null upload info means
            // it was not uploaded. Both are allowed.
            this.DownloadInfo = downloadInfo;
            this.UploadInfo = uploadInfo;
        }

        /// <summary>
        /// Data
        /// </summary>
        public Data Data { get; set; }
        /// <summary>
        /// User
        /// </summary>
        public User User { get; set; }
        /// <summary>
        /// Access level
        /// </summary>
        public AccessLevel AccessLevel { get; set; }
        /// <summary>
        /// Authorization info
        /// </summary>
        public OperationInfo AuthorizationInfo { get; set; }
        /// <summary>
        /// Download info. If null Data not downloaded.
        /// </summary>
        public DownloadInfo DownloadInfo { get; set; }
        /// <summary>
        /// Upload info. If null Data not uploaded.
        /// </summary>
        public UploadInfo UploadInfo { get; set; }
    }
}
