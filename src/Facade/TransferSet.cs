/*
 * Holds the lock-guarded state of one data transfer, which subclasses such as DownloadSet extend
 * with fields of their own. Every property reads or writes its field inside a lock on the sync
 * object the caller passes in. The constructor hands that same object to a new TransferStatistics,
 * so the set, its statistics and any subclass all serialize on one lock. The constructor rejects a
 * null sync object and an empty user id before it stores anything else. Setters only store values
 * and check nothing.
 */
namespace Tekla.DataSharing.Facade
{
    using System;
    using System.Threading;

    /// <summary>
    /// Represents a DataSharing transfer.
    /// </summary>
    internal abstract class TransferSet : ITransferSet
    {
        #region Fields

        /// <summary>
        /// Supplied by the caller rather than created here, so several objects can lock on it;
        /// readonly so the lock target cannot change during a transfer.
        /// </summary>
        private readonly object _sync;
        private Guid _userId;
        private long _combinedBlobSize;
        private IProgress<TransferProgressInfo> _progress;
        private CancellationToken _cancellationToken;
        private TransferStatistics _transferStatistics;
        private DsStopwatch _transferTimer;
        private object _userObject;
        private Exception _exception;
        private CancellationToken _blobTransferCancellationToken;
        private bool _isTransferCompleted;
        /// <summary>
        /// Kept apart from _internalToken: setting one does not update the other, so code that
        /// replaces the source must also set the token.
        /// </summary>
        private CancellationTokenSource _internalTokenSource;
        private CancellationToken _internalToken;

        #endregion Fields

        /// <summary>
        /// Initializes a new instance of the <see cref="TransferSet"/> class.
        /// </summary>
        /// <param name="sync">The object used for syncronization.</param>
        /// <param name="userId">The user id of the user starting the transfer.</param>
        protected TransferSet(object sync, Guid userId)
        {
            // Checked first, because both the UserId setter's lock and the TransferStatistics
            // constructor need a non-null object.
            if (sync == null)
            {
                throw new ArgumentNullException("sync");
            }

            // Assigned before UserId is set, since the UserId setter locks Sync and locking a null
            // reference throws.
            _sync = sync;

            // Guid.Empty is treated as a missing user, so it is reported with
            // ArgumentNullException although a Guid is never null.
            if (userId == Guid.Empty)
            {
                throw new ArgumentNullException("userId");
            }

            UserId = userId;
            // Built on this set's own lock, so updates to the statistics and to the set's fields
            // are serialized together.
            TransferStatistics = new TransferStatistics(Sync);
        }

        /// <summary>
        /// Gets the sync object.
        /// </summary>
        protected object Sync
        {
            // Needs no lock: the field is readonly and set once in the constructor.
            get { return _sync; }
        }

        /// <summary>
        /// Gets or sets the user id of the user who started the transfer.
        /// </summary>
        public Guid UserId
        {
            get
            {
                lock (Sync)
                {
                    return _userId;
                }
            }
            set
            {
                lock (Sync)
                {
                    _userId = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the combined blob size.
        /// </summary>
        public long CombinedBlobSize
        {
            get
            {
                lock (Sync)
                {
                    return _combinedBlobSize;
                }
            }
            // Each call takes the lock on its own, so adding to the size with a get and then a set
            // is two steps; callers that accumulate must hold Sync across both.
            set
            {
                lock (Sync)
                {
                    _combinedBlobSize = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the transfer statistics.
        /// </summary>
        public TransferStatistics TransferStatistics
        {
            get
            {
                lock (Sync)
                {
                    return _transferStatistics;
                }
            }
            // Replacing the statistics object drops the counts gathered so far, and a replacement
            // built with another sync object no longer shares this lock.
            set
            {
                lock (Sync)
                {
                    _transferStatistics = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the progress object.
        /// </summary>
        public IProgress<TransferProgressInfo> Progress
        {
            get
            {
                lock (Sync)
                {
                    return _progress;
                }
            }
            // The lock guards only the reference; calls made later on the returned progress object
            // run outside it.
            set
            {
                lock (Sync)
                {
                    _progress = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the transfer timer.
        /// </summary>
        public DsStopwatch TransferTimer
        {
            get
            {
                lock (Sync)
                {
                    return _transferTimer;
                }
            }
            set
            {
                lock (Sync)
                {
                    _transferTimer = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the cancellation token.
        /// </summary>
        public CancellationToken CancellationToken
        {
            get
            {
                lock (Sync)
                {
                    return _cancellationToken;
                }
            }
            // CancellationToken is a struct, so the getter returns a copy; the lock keeps a reader
            // from seeing half of a concurrent write.
            set
            {
                lock (Sync)
                {
                    _cancellationToken = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if the transfer is completed.
        /// </summary>
        public bool IsTransferCompleted
        {
            get
            {
                lock (Sync)
                {
                    return _isTransferCompleted;
                }
            }
            // Only a flag: setting it does not stop the timer or cancel any token.
            set
            {
                lock (Sync)
                {
                    _isTransferCompleted = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the user object.
        /// </summary>
        public object UserObject
        {
            get
            {
                lock (Sync)
                {
                    return _userObject;
                }
            }
            set
            {
                lock (Sync)
                {
                    _userObject = value;
                }
            }
        }

        /// <inheritdoc />
        public Exception Exception
        {
            get
            {
                lock (Sync)
                {
                    return _exception;
                }
            }

            // Holds a single exception, so a later assignment replaces an earlier one.
            set
            {
                lock (Sync)
                {
                    _exception = value;
                }
            }
        }

        /// <inheritdoc />
        public CancellationTokenSource InternalTokenSource
        {
            get
            {
                lock (Sync)
                {
                    return _internalTokenSource;
                }
            }

            // Assigning a new source leaves the previous one undisposed and does not cancel it.
            set
            {
                lock (Sync)
                {
                    _internalTokenSource = value;
                }
            }
        }

        /// <inheritdoc />
        public CancellationToken InternalToken
        {
            get
            {
                lock (Sync)
                {
                    return _internalToken;
                }
            }

            set
            {
                lock (Sync)
                {
                    _internalToken = value;
                }
            }
        }

        /// <inheritdoc />
        public CancellationToken BlobTransferCancellationToken
        {
            get
            {
                lock (Sync)
                {
                    return _blobTransferCancellationToken;
                }
            }

            // Stored separately from CancellationToken and InternalToken; setting this one changes
            // neither of them.
            set
            {
                lock (Sync)
                {
                    _blobTransferCancellationToken = value;
                }
            }
        }
    }
}
