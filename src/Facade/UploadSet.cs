/*
 * Holds the state of one upload on top of TransferSet: its id, the data-locking flag, the blob
 * upload, old and new content baselines, the result, and a timer-reset callback with its period in
 * seconds. Every property reads or writes its backing field inside a lock on Sync, so each single
 * get or set is atomic for any thread locking the same object. Updates that span several
 * properties are not grouped by these locks, so callers must lock Sync themselves.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Tekla.DataSharing.BlobStorage;

namespace Tekla.DataSharing.Facade
{
  /// <summary>
  /// Upload set
  /// </summary>
  internal class UploadSet : TransferSet, IUploadSet
  {
    private Guid _uploadId;
    private bool _useDataLocking;
    private IBlobUpload _blobUpload;
    private UploadResult _uploadResult;
    private Func<IUploadSet, Guid, Task<IUploadResult>> _sendResetUploadTimerCallback;
    private int _uploadExpirationResetPeriodSeconds;
    private IDictionary<string, string> _newContentBaselines;
    private IDictionary<string, string> _oldContentBaselines;

    /// <summary>
    /// Create new UploadSet
    /// </summary>
    public UploadSet(object sync, Guid uploadId, Guid userId) : base(sync, userId)
    {
      // Assigned through the property, so construction also takes the Sync lock.
      UploadId = uploadId;
    }

    /// <summary>
    /// Upload identification
    /// </summary>
    public Guid UploadId
    {
      get { lock (Sync) return _uploadId; }
      set { lock (Sync) _uploadId = value; }
    }

    /// <summary>
    /// Use data locking
    /// </summary>
    public bool UseDataLocking
    {
      get { lock (Sync) return _useDataLocking; }
      set { lock (Sync) _useDataLocking = value; }
    }

    /// <summary>
    /// Blob upload instance
    /// </summary>
    public IBlobUpload BlobUpload
    {
      get { lock (Sync) return _blobUpload; }
      set { lock (Sync) _blobUpload = value; }
    }

    /// <summary>
    /// New content baselines
    /// </summary>
    public IDictionary<string, string> NewContentBaselines
    {
      // The lock covers only swapping the dictionary reference; changes to the returned
      // dictionary's entries are not guarded by it.
      get { lock(Sync) return _newContentBaselines; }
      set { lock(Sync) _newContentBaselines = value; }
    }

    /// <summary>
    /// Old content baselines
    /// </summary>
    public IDictionary<string, string> OldContentBaselines
    {
      get { lock(Sync) return _oldContentBaselines; }
      set { lock(Sync) _oldContentBaselines = value; }
    }

    /// <summary>
    /// Upload result
    /// </summary>
    public UploadResult UploadResult
    {
      get { lock (Sync) return _uploadResult; }
      set { lock (Sync) _uploadResult = value; }
    }

    public Func<IUploadSet, Guid, Task<IUploadResult>> SendResetUploadTimerCallback
    {
      get { lock (Sync) return _sendResetUploadTimerCallback; }
      set { lock (Sync) _sendResetUploadTimerCallback = value; }
    }

    /// <summary>
    /// Stored as given; this class does not check it for zero or negative values.
    /// </summary>
    public int UploadExpirationResetPeriodSeconds
    {
      get { lock (Sync) return _uploadExpirationResetPeriodSeconds; }
      set { lock (Sync) _uploadExpirationResetPeriodSeconds = value; }
    }
  }
}
