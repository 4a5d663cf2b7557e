namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Defines log event type.
    /// </summary>
    public enum LogEventType : int
    {
        /// <summary>
        /// Delimeter.
        /// </summary>
        Delimiter,

        /// <summary>
        /// TimestampEvent.
        /// </summary>
        TimestampEvent,

        /// <summary>
        /// Exception.
        /// </summary>
        Exception
    }
}
