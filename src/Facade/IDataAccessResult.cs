/*
 * Result of an access request: data and user ids, access level and authorization, and download and
 * upload details, all get-only here.
 */
using System;

namespace Tekla.DataSharing.Facade
{
    public interface IDataAccessResult : IResult, IBaseObject
    {
        Guid DataId { get; }

        Guid UserId { get; }

        AccessLevel AccessLevel { get; }

        IOperationInfo AuthorizationInfo { get; }

        IDownloadInfo DownloadInfo { get; }

        IUploadInfo UploadInfo { get; }
    }
}
