namespace Tekla.DataSharing.Facade
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Represents transfer progress information.
    /// </summary>
    public class TransferProgressInfo : ProgressChangedEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TransferProgressInfo"/> class.
        /// </summary>
        /// <param name="transferId">The transfer id.</param>
        /// <param name="transferedBytes">The total number of transfered bytes.</param>
        /// <param name="combinedBlobSize">The combined size of the blobs.</param>
        /// <param name="timeUsed">The total amount of time used.</param>
        /// <param name="cacheType">Indicates which cache service is used.</param>
        /// <param name="userObject">An optional parameter for getting your own state object used by the ProcessEventArgs.</param>
        internal TransferProgressInfo(
            Guid transferId,
            long transferedBytes,
            long combinedBlobSize,
            TimeSpan timeUsed,
            CacheType cacheType,
            object userObject)
            : base((int)((100 * transferedBytes) / combinedBlobSize), null)
        {
            // The base receives 100 * transferedBytes / combinedBlobSize in integer math,
            // truncated, so 2,047 of 2,048 bytes gives 99. A combinedBlobSize of zero throws
            // DivideByZeroException before this body runs.
            TransferId = transferId;
            TransferedBytes = transferedBytes;
            CombinedBlobSize = combinedBlobSize;
            TimeUsed = timeUsed;

            // Calculate the speed...
            BytesPerSecond = timeUsed.TotalSeconds > 0 ? transferedBytes / timeUsed.TotalSeconds : 0;

            // Calculate the estimated time remaining...
            double remainingSeconds = BytesPerSecond > 0 ? (combinedBlobSize - transferedBytes) / BytesPerSecond : 0;
            // Speed and remaining time fall back to 0 when no time has passed or nothing has
            // moved. For example, 1,000,000 of 3,000,000 bytes in 4 s gives 250,000 B/s and 8 s
            // remaining.
            TimeRemaining = TimeSpan.FromSeconds(remainingSeconds);

            CacheType = cacheType;

            // Kept here, separate from the base UserState, which is always null.
            UserObject = userObject;
        }

        /// <summary>
        /// Gets the transfer id.
        /// </summary>
        public Guid TransferId { get; private set; }

        /// <summary>
        /// Gets the number of transfered bytes.
        /// </summary>
        public long TransferedBytes { get; private set; }

        /// <summary>
        /// Gets the combined blob size.
        /// </summary>
        public long CombinedBlobSize { get; private set; }

        /// <summary>
        /// Gets the total time used.
        /// </summary>
        public TimeSpan TimeUsed { get; private set; }

        /// <summary>
        /// Gets the average transfer speed in bytes per second.
        /// </summary>
        public double BytesPerSecond { get; private set; }

        /// <summary>
        /// Gets the estimated time remaining.
        /// </summary>
        public TimeSpan TimeRemaining { get; private set; }

        /// <summary>
        /// Gets the cache type.
        /// </summary>
        public CacheType CacheType { get; private set; }

        /// <summary>
        /// Gets the user object.
        /// </summary>
        public object UserObject { get; private set; }
    }
}
