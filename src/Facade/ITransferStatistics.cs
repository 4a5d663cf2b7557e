using System;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// The interface for transfer statistics.
    /// </summary>
    public interface ITransferStatistics
    {
        /// <summary>
        /// Number of transferred bytes..
        /// </summary>
        long TransferedBytes { get; }

        /// <summary>
        /// Number of transferred bytes from and to the cache service.
        /// </summary>
        long TransferedCacheServiceBytes { get; }

        /// <summary>
        /// An error sent by the cache service.
        /// </summary>
        string CacheServiceErrorMessage { get; }

        /// <summary>
        /// Percentage of transferred progress; in range: 0 ... 100.
        /// Only available when using the progress parameter in an upload or download.
        /// </summary>
        int ProgressPercentage { get; }

        /// <summary>
        /// The transfer time.
        /// </summary>
        TimeSpan TimeUsed { get; }

        /// <summary>
        /// The number of bytes transferred per second.
        /// </summary>
        double BytesPerSecond { get; }
    }
}
