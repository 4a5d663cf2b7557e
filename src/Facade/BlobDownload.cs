/*
 * Holds the per-blob state of a transfer. An abstract base keeps the blob id, storage, container
 * SAS string and last error, and the download subclass adds the packet, the download id and a
 * cache flag. Every property reads and writes under one lock object that the creator passes in, so
 * many transfers can share a single lock with their owner.
 */
using System;

namespace Tekla.DataSharing.Facade
{
    internal abstract class BlobTransfer : IBlobTransfer
    {
        /// <summary>
        /// The lock comes from the caller and is not created here. The facade passes its own Sync,
        /// so locking a transfer also excludes any other work guarded by that same object.
        /// </summary>
        private readonly object _sync;
        private Guid _blobId;
        private IBlobStorage _blobStorage;
        private string _containerSas;
        private Exception _lastException;

        protected BlobTransfer(object sync, Guid blobId)
        {
            if (sync == null)
            {
                throw new ArgumentNullException("sync");
            }
            _sync = sync;

            // An empty Guid is refused in the same way as a null lock. This means every
            // constructed transfer has a non-empty BlobId, and BlobId has no setter to change it
            // later.
            if (blobId == Guid.Empty)
            {
                throw new ArgumentNullException("blobId");
            }
            _blobId = blobId;
        }

        /// <summary>
        /// Exposed so that derived classes lock the same object for their own fields, as
        /// BlobDownload does.
        /// </summary>
        protected object Sync   // For access from derived classes to on synchronization object
        {
            get { return _sync; }
        }

        public Guid BlobId
        {
            get
            {
                lock (Sync)
                {
                    return _blobId;
                }
            }
        }

        public IBlobStorage BlobStorage
        {
            get
            {
                lock (Sync)
                {
                    return _blobStorage;
                }
            }
            set
            {
                lock (Sync)
                {
                    _blobStorage = value;
                }
            }
        }

        public string ContainerSas
        {
            get
            {
                lock (Sync)
                {
                    return _containerSas;
                }
            }
            set
            {
                lock (Sync)
                {
                    _containerSas = value;
                }
            }
        }

        public Exception LastException
        {
            get
            {
                lock (Sync)
                {
                    return _lastException;
                }
            }
            set
            {
                lock (Sync)
                {
                    _lastException = value;
                }
            }
        }

    }

    /// <summary>
    /// The facade creates one of these for each data packet of a download set. All instances from
    /// one set share that set's download id.
    /// </summary>
    internal class BlobDownload : BlobTransfer, IBlobDownload, IBlobTransfer
    {
        private IDataPacket  _dataPacket;
        private readonly Guid _downloadId;
        private bool _localCacheAllowed;

        /// <summary>
        /// Unlike blobId, downloadId is not checked, so Guid.Empty is accepted here.
        /// </summary>
        public BlobDownload(object sync, Guid blobId, Guid downloadId) : base(sync, blobId)
        {
            _downloadId = downloadId;
        }

        public Guid DownloadId
        {
            get
            {
                lock (Sync)
                {
                    return _downloadId;
                }
            }
        }

        public IDataPacket DataPacket
        {
            get
            {
                lock (Sync)
                {
                    return _dataPacket;
                }
            }
            set
            {
                lock (Sync)
                {
                    _dataPacket = value;
                }
            }
        }
        public bool LocalCacheAllowed
        {
            get
            {
                lock (Sync)
                {
                    return _localCacheAllowed;
                }
            }
            set
            {
                lock (Sync)
                {
                    _localCacheAllowed = value;
                }
            }
        }
    }
}
