/*
 * Records one data item's upload history: the user id, the first and latest upload times in ticks,
 * and the latest data version's id and number. The full constructor requires non-empty data, user
 * and version ids, and BaseObject requires a non-empty id.
 */
using System;

namespace Tekla.DataSharing.DataTransfer
{
    public class UploadInfo : BaseObject, IUploadInfo
    {
        public UploadInfo()
        {
        }

        public UploadInfo(Guid dataId, Guid userId, long firstUploadTimeUtcTicks, long latestUploadTimeUtcTicks, Guid latestDataVersionId, int latestDataVersionNumber, Guid id) : base(id)
        {
            if(dataId == Guid.Empty) { throw new ArgumentNullException("dataId"); }
            if(userId == Guid.Empty) { throw new ArgumentNullException("userId"); }
            if(latestDataVersionId == Guid.Empty) { throw new ArgumentNullException("latestDataVersionId"); }
            // Version numbers start at 1, so 0 or any negative number throws. The two times are
            // stored without being compared, so nothing enforces their order.
            if(latestDataVersionNumber <= 0) { throw new ArgumentException("Data version number is not set."); }

            DataId = dataId;
            UserId = userId;
            FirstUploadTimeUtcTicks = firstUploadTimeUtcTicks;
            LatestUploadTimeUtcTicks = latestUploadTimeUtcTicks;
            LatestDataVersionId = latestDataVersionId;
            LatestDataVersionNumber = latestDataVersionNumber;
        }

        public Guid DataId { get; set; }
        public Guid UserId { get; set; }
        public long FirstUploadTimeUtcTicks { get; set; }
        public long LatestUploadTimeUtcTicks { get; set; }
        public Guid LatestDataVersionId { get; set; }
        public int LatestDataVersionNumber { get; set; }
    }
}
