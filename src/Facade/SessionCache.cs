namespace Tekla.DataSharing.Facade;

using System;
using System.Collections.Concurrent;

/// <summary>
/// This class stores version timestamps of data objects for re-use.
/// </summary>
internal sealed class SessionCache : IDisposable
{
  private bool _disposed;

  /// <summary>
  /// One entry per data id, last write wins. Arrays are stored by reference, not copied.
  /// </summary>
  private readonly ConcurrentDictionary<Guid, byte[]> _versionTimestampsByDataId = new ConcurrentDictionary<Guid, byte[]>();

  /// <summary>
  /// Initializes a new instance of the <see cref="SessionCache"/> class.
  /// </summary>
  public SessionCache() => this.Initialize();

  /// <summary>
  /// Initializes SessionCache.
  /// </summary>
  private void Initialize() => this.ClearAllDictionaries();

  /// <summary>
  /// Finalizes an instance of the SessionCache class.
  /// </summary>
  ~SessionCache() => this.Dispose(false);

  /// <summary>
  /// Disposes the <see cref="SessionCache"/>.
  /// </summary>
  public void Dispose()
  {
    this.Dispose(true);
    // Dispose(true) has already cleared the cache, so the finalizer run is not needed.
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Disposes SessionCache.
  /// </summary>
  /// <param name="disposing">
  /// Clears the cached version timestamps if true.
  /// </param>
  private void Dispose(bool disposing)
  {
    try
    {
      if (!_disposed)
      {
        // The finalizer passes false, so the dictionary is not touched on that path.
        if (disposing)
        {
          this.ClearAllDictionaries();
        }
      }

      _disposed = true;
    }
    finally
    {
      // Set in finally so the cache counts as disposed even if clearing throws. Later calls then
      // get ObjectDisposedException.
      _disposed = true;
    }
  }

  /// <summary>
  /// Clear all dictionaries.
  /// </summary>
  private void ClearAllDictionaries() => _versionTimestampsByDataId.Clear();

  /// <summary>
  /// Adds or updates version timestamps into the version cache.
  /// </summary>
  /// <param name="dataList">
  /// The <see cref="IDataList"/> containing the <see cref="IData.Id"/> and
  /// version timestamps to be added in the version cache.
  /// </param>
  public void AddOrUpdateVersionTimestamps(IDataList dataList)
  {
    if (_disposed)
    {
      throw new ObjectDisposedException(this.GetType().FullName);
    }

    // Each element is cast to Data; an IData of another type throws InvalidCastException partway,
    // leaving earlier entries updated.
    foreach (Data data in dataList)
    {
      _versionTimestampsByDataId.AddOrUpdate(
          data.Id,
          data.VersionTimestamp,
          (k, v) => data.VersionTimestamp);
    }
  }

  /// <summary>
  /// Adds or updates version timestamps into the version cache.
  /// </summary>
  /// <param name="data">
  /// The <see cref="IData"/> containing the <see cref="IData.Id"/> and
  /// version timestamps to be added in the version cache.
  /// </param>
  public void AddOrUpdateVersionTimestamps(IData data)
  {
    if (_disposed)
    {
      throw new ObjectDisposedException(this.GetType().FullName);
    }

    // A null VersionTimestamp is stored as is, so GetVersionTimestamp later returns null, the same
    // as for an id never cached.
    _versionTimestampsByDataId.AddOrUpdate(
        data.Id,
        data.VersionTimestamp,
        (k, v) => data.VersionTimestamp);
  }

  /// <summary>
  /// Gets the version timestamps for data object.
  /// </summary>
  /// <param name="data">
  /// The <see cref="IData"/> whose <see cref="IData.Id"/> is looked up
  /// in the version cache.
  /// </param>
  /// <returns>The cached version timestamp, or null if none is cached.</returns>
  public byte[] GetVersionTimestamp(IData data)
  {
    if (_disposed)
    {
      throw new ObjectDisposedException(this.GetType().FullName);
    }

    return !_versionTimestampsByDataId.TryGetValue(data.Id, out byte[] dataTimestamp) ? null : dataTimestamp;
  }
}
