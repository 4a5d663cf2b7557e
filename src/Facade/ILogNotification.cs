using System;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// The interface for log notifications.
    /// </summary>
    public interface ILogNotification
    {
        /// <summary>
        /// Gets the unique identifier of the process that wrote the log entry.
        /// </summary>
        Guid ProcessId { get; }

        /// <summary>
        /// Gets the user identifier.
        /// </summary>
        Guid UserId { get; }

        /// <summary>
        /// Gets the session identifier.
        /// </summary>
        string SessionId { get; }

        /// <summary>
        /// Gets the request message identifier.
        /// </summary>
        Guid RequestMessageId { get; }

        /// <summary>
        /// Gets the event severity level.
        /// </summary>
        LogEventLevel SeverityLevel { get; }

        /// <summary>
        /// Gets the UTC time of the log entry.
        /// </summary>
        DateTime TimeUtc { get; }

        /// <summary>
        /// Gets the logged message.
        /// </summary>
        string Message { get; }

        /// <summary>
        /// Gets the type of the log event.
        /// </summary>
        LogEventType EventType { get; }

        /// <summary>
        /// Gets the command that caused the exception.
        /// </summary>
        string Command { get; }

        /// <summary>
        /// Gets the exception.
        /// </summary>
        Exception Exception { get; }
    }
}
