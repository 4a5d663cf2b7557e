/*
 * Binds a data item and a user to the access level granted, with optional authorization, download
 * and upload details.
 */
using System;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Combines related data when this information is needed in one Result object.
    /// </summary>
    public class DataAccessLevel : BaseObject, IDataAccessLevel
    {
        /// <summary>
        /// Only data and user are required; the three info arguments may be null and are stored as
        /// given. Construction is internal, and BaseObject rejects an empty id.
        /// </summary>
        internal DataAccessLevel(IData data, IUser user, AccessLevel accessLevel,
            IOperationInfo authorizationInfo,
            IDownloadInfo downloadInfo,
            IUploadInfo uploadInfo, Guid id)
            : base(id)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            Data = data;
            User = user;
            AccessLevel = accessLevel;
            AuthorizationInfo = authorizationInfo;
            DownloadInfo = downloadInfo;
            UploadInfo = uploadInfo;
        }

        public IData Data { get; internal set; }

        public IUser User { get; internal set; }

        public AccessLevel AccessLevel { get; internal set; }

        public IOperationInfo AuthorizationInfo { get; internal set; }

        public IDownloadInfo DownloadInfo { get; internal set; }

        public IUploadInfo UploadInfo { get; internal set; }
    }
}
