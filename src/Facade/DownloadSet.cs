using System;
using System.Collections.Generic;
using System.IO;
using Tekla.DataSharing;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Represents a DataSharing download.
    /// </summary>
    internal class DownloadSet : DataSharing.Facade.TransferSet, IDownloadSet
    {
        #region Fields

        /// <summary>
        /// All fields here use the lock passed to the base class, which checks it for null before
        /// any property below is set.
        /// </summary>
        private Guid _downloadId;
        private Guid _dataId;
        private DownloadMode _downloadMode;
        /// <summary>
        /// The lock guards only the reference, and the DirectoryInfo itself is shared with whoever
        /// reads it.
        /// </summary>
        private DirectoryInfo _downloadFolder;
        /// <summary>
        /// The delegate is read under the lock but invoked outside it. A caller gets the delegate
        /// current at read time, or null if none was set.
        /// </summary>
        private Action<IDownloadContext> _packetDownloadedCallback;
        /// <summary>
        /// The version numbers and ids are set one at a time with no cross-check. A reader taking
        /// several of them can see values from different updates unless it holds Sync across the
        /// reads.
        /// </summary>
        private int _baselineDataVersionNumber;
        private int _targetDataVersionNumber;
        private Guid _baselineDataVersionId;
        private Guid _targetDataVersionId;
        private ICollection<IBlobDownload> _blobDownloads;
        private DownloadResult _downloadResult;
        /// <summary>
        /// A long is not atomic in a 32-bit process, so the lock prevents torn reads. Adding to
        /// BytesLoaded is still two separately locked steps, so concurrent adders must lock Sync
        /// themselves.
        /// </summary>
        private long _bytesLoaded;
        private int _dataPacketCount;
        /// <summary>
        /// Plain strings that this class neither parses nor checks against DataPacketCount.
        /// </summary>
        private string _dataPacketTypes;
        private string _dataPacketIds;

        #endregion Fields

        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadSet"/> class.
        /// </summary>
        /// <param name="sync">An object used for synchronization.</param>
        /// <param name="downloadId">The internal id of the download.</param>
        /// <param name="userId">The id of the user performing the download.</param>
        internal DownloadSet(object sync, Guid downloadId, Guid userId)
            : base(sync, userId)
        {
            // Unlike userId, the download id is not checked, so Guid.Empty is accepted.
            DownloadId = downloadId;
            // Starts as an empty list, and is null only if a caller assigns null. The lock guards
            // only the reference. List<T> is not thread-safe, so adding or enumerating across
            // threads needs Sync held for the whole operation.
            BlobDownloads = new List<IBlobDownload>();
        }

        /// <summary>
        /// Gets or sets the download id.
        /// </summary>
        public Guid DownloadId
        {
            get
            {
                lock (Sync)
                {
                    return _downloadId;
                }
            }
            set
            {
                lock (Sync)
                {
                    _downloadId = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the id of the data being downloaded.
        /// </summary>
        public Guid DataId
        {
            get
            {
                lock (Sync)
                {
                    return _dataId;
                }
            }
            set
            {
                lock (Sync)
                {
                    _dataId = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the download mode.
        /// </summary>
        public DownloadMode DownloadMode
        {
            get
            {
                lock (Sync)
                {
                    return _downloadMode;
                }
            }
            set
            {
                lock (Sync)
                {
                    _downloadMode = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the download folder.
        /// </summary>
        public DirectoryInfo DownloadFolder
        {
            get
            {
                lock (Sync)
                {
                    return _downloadFolder;
                }
            }
            set
            {
                lock (Sync)
                {
                    _downloadFolder = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the callback for when a packet is downloaded.
        /// </summary>
        public Action<IDownloadContext> PacketDownloadedCallback
        {
            get
            {
                lock (Sync)
                {
                    return _packetDownloadedCallback;
                }
            }
            set
            {
                lock (Sync)
                {
                    _packetDownloadedCallback = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the baseline data version number.
        /// </summary>
        public int BaselineDataVersionNumber
        {
            get
            {
                lock (Sync)
                {
                    return _baselineDataVersionNumber;
                }
            }
            set
            {
                lock (Sync)
                {
                    _baselineDataVersionNumber = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the target data version number.
        /// </summary>
        public int TargetDataVersionNumber
        {
            get
            {
                lock (Sync)
                {
                    return _targetDataVersionNumber;
                }
            }
            set
            {
                lock (Sync)
                {
                    _targetDataVersionNumber = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the baseline data version id.
        /// </summary>
        public Guid BaselineDataVersionId
        {
            get
            {
                lock (Sync)
                {
                    return _baselineDataVersionId;
                }
            }
            set
            {
                lock (Sync)
                {
                    _baselineDataVersionId = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the target data version id.
        /// </summary>
        public Guid TargetDataVersionId
        {
            get
            {
                lock (Sync)
                {
                    return _targetDataVersionId;
                }
            }
            set
            {
                lock (Sync)
                {
                    _targetDataVersionId = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the blob downloads.
        /// </summary>
        public ICollection<IBlobDownload> BlobDownloads
        {
            get
            {
                lock (Sync)
                {
                    return _blobDownloads;
                }
            }
            set
            {
                lock (Sync)
                {
                    _blobDownloads = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the download result.
        /// </summary>
        public DownloadResult DownloadResult
        {
            get
            {
                lock (Sync)
                {
                    return _downloadResult;
                }
            }
            set
            {
                lock (Sync)
                {
                    _downloadResult = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the bytes loaded.
        /// </summary>
        public long BytesLoaded
        {
            get 
            {
                lock (Sync)
                {
                    return _bytesLoaded; 
                }
            }
            set 
            {
                lock (Sync)
                {
                    _bytesLoaded = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the data packet count.
        /// </summary>
        public int DataPacketCount 
        {
            get
            {
                lock (Sync)
                {
                    return _dataPacketCount;
                }
            }
            set
            {
                lock (Sync)
                {
                    _dataPacketCount = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the DataPacket Types.
        /// </summary>
        public string DataPacketTypes 
        {
            get
            {
                lock (Sync)
                {
                    return _dataPacketTypes;
                }
            }
            set
            {
                lock (Sync)
                {
                    _dataPacketTypes = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the DataPacket Ids.
        /// </summary>
        public string DataPacketIds
        {
            get
            {
                lock (Sync)
                {
                    return _dataPacketIds;
                }
            }
            set
            {
                lock (Sync)
                {
                    _dataPacketIds = value;
                }
            }
        }
    }
}
