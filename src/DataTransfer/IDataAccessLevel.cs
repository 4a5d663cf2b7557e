/*
 * Pairs one data item with one user and records that user's access level, who authorized it, and
 * their download and upload details.
 */
namespace Tekla.DataSharing.DataTransfer
{
    public interface IDataAccessLevel : IBaseObject
    {
        Data Data { get; set; }

        User User { get; set; }

        AccessLevel AccessLevel { get; set; }

        OperationInfo AuthorizationInfo { get; set; }

        DownloadInfo DownloadInfo { get; set; }

        UploadInfo UploadInfo { get; set; }
    }
}
