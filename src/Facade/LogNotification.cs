/*
 * Carries one log event as EventArgs: process, user, session and request ids, severity, UTC time,
 * message, event type, command and an optional exception. Code in this assembly sets all of them
 * through internal setters.
 */
namespace Tekla.DataSharing.Facade
{
    using System;

    /// <inheritdoc />
    public class LogNotification : EventArgs, ILogNotification
    {
        internal LogNotification()
        {
            // Message starts as an empty string rather than null; every other property keeps its
            // default until set.
            this.Message = string.Empty;
        }

        /// <inheritdoc />
        public Guid ProcessId { get; internal set; }

        /// <inheritdoc />
        public Guid UserId { get; internal set; }

        /// <inheritdoc />
        public string SessionId { get; internal set; }

        /// <inheritdoc />
        public Guid RequestMessageId { get; internal set; }

        /// <inheritdoc />
        public LogEventLevel SeverityLevel { get; internal set; }

        /// <inheritdoc />
        public DateTime TimeUtc { get; internal set; }

        /// <inheritdoc />
        public string Message { get; internal set; }

        /// <inheritdoc />
        public LogEventType EventType { get; internal set; }

        /// <inheritdoc />
        public string Command { get; internal set; }

        /// <inheritdoc />
        public Exception Exception { get; internal set; }
    }
}
