using System;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Interface for user specific upload information.
    /// </summary>
    public interface IUploadInfo : IBaseObject
    {
        /// <summary>
        /// Gets or sets the data identifier of the uploaded data.
        /// </summary>
        Guid DataId { get; set; }

        /// <summary>
        /// Gets or sets the user identifier who uploaded.
        /// </summary>
        Guid UserId { get; set; }

        /// <summary>
        /// Gets or sets first uploaded time in UTC.
        /// </summary>
        DateTime FirstUploadTimeUtc { get; set; }

        /// <summary>
        /// Gets or sets the latest upload time in UTC.
        /// </summary>
        DateTime LatestUploadTimeUtc { get; set; }


        /// <summary>
        /// Gets or sets the latest uploaded data version identifier.
        /// </summary>
        Guid LatestDataVersionId { get; set; }

        /// <summary>
        /// Gets or sets the data version number of the latest uploaded data version.
        /// </summary>
        int LatestDataVersionNumber { get; set; }
    }
}
