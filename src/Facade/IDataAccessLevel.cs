/*
 * Read-only view that pairs a data item and a user with the access level, authorization, download
 * and upload details.
 */
namespace Tekla.DataSharing.Facade
{
    public interface IDataAccessLevel : IBaseObject
    {
        IData Data { get; }

        IUser User { get; }

        AccessLevel AccessLevel { get; }

        IOperationInfo AuthorizationInfo { get; }

        IDownloadInfo DownloadInfo { get; }

        IUploadInfo UploadInfo { get; }
    }
}
