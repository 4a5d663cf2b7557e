/*
 * One user's access level with authorization, download and upload details; UploadInfo is the only
 * read-only member here.
 */
namespace Tekla.DataSharing.DataTransfer
{
    public interface IUserAccessLevel : IBaseObject
    {
        User User { get; set; }

        AccessLevel AccessLevel { get; set; }

        OperationInfo AuthorizationInfo { get; set; }

        DownloadInfo DownloadInfo { get; set; }

        UploadInfo UploadInfo { get; }
    }
}
