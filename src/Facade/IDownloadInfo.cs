using System;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Interface for user specific download information.
    /// </summary>
    public interface IDownloadInfo : IBaseObject
    {
        /// <summary>
        /// Gets or sets the data identifier of the downloaded data.
        /// </summary>
        Guid DataId { get; set; }

        /// <summary>
        /// Gets or sets the user identifier who downloaded.
        /// </summary>
        Guid UserId { get; set; }

        /// <summary>
        /// Gets or sets first downloaded time in UTC.
        /// </summary>
        DateTime FirstDownloadTimeUtc { get; set; }

        /// <summary>
        /// Gets or sets the latest download time in UTC.
        /// </summary>
        DateTime LatestDownloadTimeUtc { get; set; }


        /// <summary>
        /// Gets or sets the latest downloaded data version identifier.
        /// </summary>
        Guid LatestDataVersionId { get; set; }

        /// <summary>
        /// Gets or sets the data version number of the latest downloaded data version.
        /// </summary>
        int LatestDataVersionNumber { get; set; }
    }
}
