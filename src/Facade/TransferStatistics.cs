namespace Tekla.DataSharing.Facade
{
    using System;

    /// <summary>
    /// Represents data transfer statistics.
    /// </summary>
    public class TransferStatistics : BaseObject, ITransferStatistics
    {
        #region Fields

        /// <summary>
        /// Supplied by the owning transfer, so these properties lock on the same object as the
        /// transfer's other state.
        /// </summary>
        private readonly object _sync;
        private long _transferedBytes;
        private long _transferedCacheServiceBytes;
        private int _progressPercentage;
        private TimeSpan _timeUsed;
        private double _bytesPerSecond;
        private string _cacheServiceErrorMessage;

        #endregion Fields

        /// <summary>
        /// Counters start at zero, and CacheServiceErrorMessage starts as null.
        /// </summary>
        internal TransferStatistics(object sync)
        {
            if (sync == null)
            {
                throw new ArgumentNullException("sync");
            }

            _sync = sync;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransferStatistics"/> class.
        /// </summary>
        /// <param name="sync">An object used for synchronization.</param>
        /// <param name="transferedBytes">The total amount of transfered bytes.</param>
        /// <param name="timeUsed">The total amount of time used.</param>
        /// <param name="bytesPerSecond">The average transfer speed in bytes per second.</param>
        internal TransferStatistics(object sync, long transferedBytes, TimeSpan timeUsed, double bytesPerSecond)
        {
            if (sync == null)
            {
                throw new ArgumentNullException("sync");
            }

            // Assigned before the property setters below, since each of them locks on it.
            _sync = sync;
            TransferedBytes = transferedBytes;
            TimeUsed = timeUsed;
            BytesPerSecond = bytesPerSecond;
        }

        /// <summary>
        /// Gets the total amount of transfered bytes.
        /// </summary>
        public long TransferedBytes
        {
            get
            {
                // The lock keeps long, double and TimeSpan values from tearing in a 32-bit
                // process.
                lock (_sync)
                {
                    return _transferedBytes;
                }
            }

            // Setters are internal, so outside this assembly the statistics are read-only.
            internal set
            {
                lock (_sync)
                {
                    _transferedBytes = value;
                }
            }
        }

        /// <summary>
        /// Gets the total amount of transfered bytes used by the cache service.
        /// </summary>
        public long TransferedCacheServiceBytes
        {
            get
            {
                lock (_sync)
                {
                    return _transferedCacheServiceBytes;
                }
            }

            internal set
            {
                lock (_sync)
                {
                    _transferedCacheServiceBytes = value;
                }
            }
        }

        /// <summary>
        /// Gets the error message for any cache service problems.
        /// </summary>
        public string CacheServiceErrorMessage
        {
            get
            {
                lock (_sync)
                {
                    return _cacheServiceErrorMessage;
                }
            }

            internal set
            {
                lock (_sync)
                {
                    _cacheServiceErrorMessage = value;
                }
            }
        }

        /// <summary>
        /// Gets the progress percentage.
        /// </summary>
        public int ProgressPercentage
        {
            get
            {
                lock (_sync)
                {
                    return _progressPercentage;
                }
            }

            // Set independently of TransferedBytes, not computed from it. Reading several
            // properties gives no consistent snapshot unless the reader holds the shared lock
            // across the reads.
            internal set
            {
                lock (_sync)
                {
                    _progressPercentage = value;
                }
            }
        }

        /// <summary>
        /// Gets the total time used.
        /// </summary>
        public TimeSpan TimeUsed
        {
            get
            {
                lock (_sync)
                {
                    return _timeUsed;
                }
            }

            internal set
            {
                lock (_sync)
                {
                    _timeUsed = value;
                }
            }
        }

        /// <summary>
        /// Gets the average transfer speed in bytes per second.
        /// </summary>
        public double BytesPerSecond
        {
            get
            {
                lock (_sync)
                {
                    return _bytesPerSecond;
                }
            }

            // Stored as supplied, not derived from TransferedBytes and TimeUsed.
            internal set
            {
                lock (_sync)
                {
                    _bytesPerSecond = value;
                }
            }
        }
    }
}
