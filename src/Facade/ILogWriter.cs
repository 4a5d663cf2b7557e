using System;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// The interface for log writer.
    /// </summary>
	public interface ILogWriter
	{
        /// <summary>
        /// Gets the unique identifier of this log writer instance.
        /// </summary>
		Guid ProcessId { get; }

        /// <summary>
        /// The callback method for log notifications.
        /// </summary>
		Action<ILogNotification> WriteLogCallback { get; set; }

        /// <summary>
        /// The log entry for a delimiter.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="message">The message to log.</param>
		void WriteDelimiter(Guid userId, String sessionId, String message);

        /// <summary>
        /// The log entry for an event.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="requestMessageId">The request message identifier.</param>
        /// <param name="message">The message to log.</param>
        /// <param name="severityLevel">The event severity level.</param>
		void WriteEvent(Guid userId, String sessionId, Guid requestMessageId, String message, LogEventLevel severityLevel);

        /// <summary>
        /// The log entry for an event.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="requestMessageId">The request message identifier.</param>
        /// <param name="command">The command that caused the exception.</param>
        /// <param name="ex">The exception.</param>
		void WriteLogException(Guid userId, String sessionId, Guid requestMessageId, String command, Exception ex);
	}
}
