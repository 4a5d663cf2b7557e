/*
 * Records when a user downloaded a data item and which version was the latest, with times kept as
 * UTC tick counts. The full constructor hands the id to the base type and validates the
 * identifiers and the version number before storing anything. The parameterless one leaves every
 * property at its default.
 */
using System;

namespace Tekla.DataSharing.DataTransfer
{
    public class DownloadInfo : BaseObject, IDownloadInfo
    {
        public DownloadInfo()
        {
        }

        public DownloadInfo(Guid dataId, Guid userId, long firstDownloadTimeUtcTicks, long latestDownloadTimeUtcTicks, Guid latestDataVersionId, int latestDataVersionNumber, Guid id)
            : base(id)
        {
            // An empty Guid counts as missing and is reported as ArgumentNullException with the
            // parameter name.
            if (dataId == Guid.Empty)
            {
                throw new ArgumentNullException("dataId");
            }

            if (userId == Guid.Empty)
            {
                throw new ArgumentNullException("userId");
            }

            if (latestDataVersionId == Guid.Empty)
            {
                throw new ArgumentNullException("latestDataVersionId");
            }

            // Only positive version numbers are accepted, so 0 or -1 throws ArgumentException,
            // while the two tick values are stored without any check.
            if (latestDataVersionNumber <= 0)
            {
                throw new ArgumentException("Data version number is not set.");
            }

            DataId = dataId;
            UserId = userId;
            FirstDownloadTimeUtcTicks = firstDownloadTimeUtcTicks;
            LatestDownloadTimeUtcTicks = latestDownloadTimeUtcTicks;
            LatestDataVersionId = latestDataVersionId;
            LatestDataVersionNumber = latestDataVersionNumber;
        }

        public Guid DataId { get; set; }

        public Guid UserId { get; set; }

        public long FirstDownloadTimeUtcTicks { get; set; }

        public long LatestDownloadTimeUtcTicks { get; set; }

        public Guid LatestDataVersionId { get; set; }

        public int LatestDataVersionNumber { get; set; }
    }
}
