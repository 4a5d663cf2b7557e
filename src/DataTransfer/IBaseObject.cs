using System;

namespace Tekla.DataSharing.DataTransfer
{
  /// <summary>
  /// base interface for all transfer objects
  /// </summary>
  public interface IBaseObject
  {
    /// <summary>
    /// Unique identifier
    /// </summary>
    Guid Id { get; set; }
  }
}
