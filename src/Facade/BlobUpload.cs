namespace Tekla.DataSharing.Facade;

using System;
using System.IO;

using Tekla.DataSharing.BlobStorage;

/// <summary>
/// This class represents a blob upload.
/// </summary>
internal class BlobUpload : BlobTransfer, IBlobUpload
{
  /// <summary>
  /// All mutable fields below are read and written only under Sync. Sync comes from the caller
  /// through the base class, so other holders of the same object are serialized with these
  /// accessors.
  /// </summary>
  private Data _data;
  private DataVersion _dataVersion;
  private DataPacket _dataPacket;
  private FileStream _inputStream;
  private long _blobSize;
  private byte[] _versionTimestamp;
  private Guid _previousDataVersionId;
  private IUploadPacket _uploadPacket;
  /// <summary>
  /// Assigned once in the constructor and readonly, so the lock in UploadId never races with a
  /// write to it.
  /// </summary>
  private readonly Guid _uploadId;

  /// <summary>
  /// Initializes a new instance of the <see cref="BlobUpload"/> class.
  /// </summary>
  /// <param name="sync">Synchronization object.</param>
  /// <param name="blobId">Blob id.</param>
  /// <param name="uploadId">Upload blob id.</param>
  public BlobUpload(object sync, Guid blobId, Guid uploadId) : base(sync, blobId) => _uploadId = uploadId;

  #region IBlobUpload properties

  /// <summary>
  /// Gets the upload id.
  /// </summary>
  public Guid UploadId
  {
    get
    {
      lock (this.Sync)
      {
        return _uploadId;
      }
    }
  }

  /// <summary>
  /// Getter and setter for <see cref="Data"/>.
  /// </summary>
  public Data Data
  {
    get
    {
      lock (this.Sync)
      {
        return _data;
      }
    }

    set
    {
      lock (this.Sync)
      {
        _data = value;
      }
    }
  }

  /// <summary>
  /// Getter and setter for <see cref="DataVersion"/>.
  /// </summary>
  public DataVersion DataVersion
  {
    get
    {
      lock (this.Sync)
      {
        return _dataVersion;
      }
    }

    set
    {
      lock (this.Sync)
      {
        _dataVersion = value;
      }
    }
  }

  /// <summary>
  /// Getter and setter for <see cref="DataPacket"/>.
  /// </summary>
  public DataPacket DataPacket
  {
    get
    {
      lock (this.Sync)
      {
        return _dataPacket;
      }
    }

    set
    {
      lock (this.Sync)
      {
        _dataPacket = value;
      }
    }
  }

  /// <summary>
  /// Getter and setter for <see cref="InputStream"/>.
  /// </summary>
  public FileStream InputStream
  {
    get
    {
      lock (this.Sync)
      {
        // Only the reference is guarded here; reads, writes and disposal of the stream itself are
        // not serialized by Sync.
        return _inputStream;
      }
    }

    set
    {
      lock (this.Sync)
      {
        _inputStream = value;
      }
    }
  }

  /// <summary>
  /// Gets and sets the blob size.
  /// </summary>
  public long BlobSize
  {
      get
      {
          lock (this.Sync)
          {
              // A 64-bit read is not guaranteed atomic on a 32-bit process, so the lock also keeps
              // a half-written size from being seen.
              return _blobSize;
          }
      }

      set
      {
          lock (this.Sync)
          {
              _blobSize = value;
          }
      }
  }

  /// <summary>
  /// Getter and setter for <see cref="VersionTimestamp"/>.
  /// </summary>
  public byte[] VersionTimestamp
  {
    get
    {
      lock (this.Sync)
      {
        // The array is returned by reference, so the lock covers only swapping it; changes to its
        // bytes by a caller are not guarded.
        return _versionTimestamp;
      }
    }

    set
    {
      lock (this.Sync)
      {
        _versionTimestamp = value;
      }
    }
  }

  /// <summary>
  /// Getter and setter for <see cref="PreviousDataVersionId"/>.
  /// </summary>
  public Guid PreviousDataVersionId
  {
    get
    {
      lock (this.Sync)
      {
        return _previousDataVersionId;
      }
    }

    set
    {
      lock (this.Sync)
      {
        _previousDataVersionId = value;
      }
    }
  }

  /// <summary>
  /// Getter and setter for <see cref="UploadPacket"/>.
  /// </summary>
  public IUploadPacket UploadPacket
  {
    get
    {
      lock (this.Sync)
      {
        return _uploadPacket;
      }
    }

    set
    {
      lock (this.Sync)
      {
        _uploadPacket = value;
      }
    }
  }
  #endregion
}
