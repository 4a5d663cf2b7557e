namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Defines log event severity level.
    /// </summary>
    public enum LogEventLevel : int
    {
        /// <summary>
        /// Information.
        /// </summary>
        Information,

        /// <summary>
        /// Warning.
        /// </summary>
        Warning,

        /// <summary>
        /// Error.
        /// </summary>
        Error
    }
}
