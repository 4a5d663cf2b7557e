/*
 * A settable record of a user's first and latest upload of a data item and the latest version
 * sent. Construction is internal and leaves every value at its default.
 */
using System;

namespace Tekla.DataSharing.Facade
{
    public class UploadInfo : BaseObject, IUploadInfo
    {
        internal UploadInfo()
        {

        }

        public Guid DataId { get; set; }

        public Guid UserId { get; set; }

        public DateTime FirstUploadTimeUtc { get; set; }

        public DateTime LatestUploadTimeUtc { get; set; }

        public Guid LatestDataVersionId { get; set; }

        public int LatestDataVersionNumber { get; set; }
    }
}
