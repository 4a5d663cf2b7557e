/*
 * A result describing one user's access to one data item, referenced by ids rather than objects,
 * with optional authorization, download and upload details.
 */
using System;
using Tekla.DataSharing.DataTransfer;

namespace Tekla.DataSharing.Facade
{
    public class DataAccessResult : Result, IDataAccessResult
    {
        /// <summary>
        /// Leaves DataId and UserId as Guid.Empty; only the full constructor validates them.
        /// </summary>
        internal DataAccessResult(Guid id)
            : base(id)
        {
        }

        /// <summary>
        /// Inside this namespace, DownloadInfo binds to the Facade type, because the enclosing
        /// namespace takes precedence over the imported DataTransfer one. Any of the three info
        /// objects may be null.
        /// </summary>
        internal DataAccessResult(Guid dataId, Guid userId, AccessLevel accessLevel,
            OperationInfo authorizationInfo,
            DownloadInfo downloadInfo,
            UploadInfo uploadInfo, Guid id)
            : base(id)
        {
            if (dataId == Guid.Empty)
            {
                throw new ArgumentNullException("dataId");
            }

            if (userId == Guid.Empty)
            {
                throw new ArgumentNullException("userId");
            }

            DataId = dataId;
            UserId = userId;
            AccessLevel = accessLevel;
            AuthorizationInfo = authorizationInfo;
            DownloadInfo = downloadInfo;
            UploadInfo = uploadInfo;
        }

        public Guid DataId { get; internal set; }

        public Guid UserId { get; internal set; }

        public AccessLevel AccessLevel { get; internal set; }

        public IOperationInfo AuthorizationInfo { get; internal set; }

        public IDownloadInfo DownloadInfo { get; internal set; }

        public IUploadInfo UploadInfo { get; internal set; }

    }
}
