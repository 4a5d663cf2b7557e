using System;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// A cslass for writing data and output to the .Net application.
    /// </summary>
    public sealed class LogWriter : ILogWriter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LogWriter"/> class.
        /// </summary>
        /// <param name="processId">The id of the process this writer is used for.</param>
        internal LogWriter(Guid processId)
        {
            // Fixed for the writer's lifetime, and every notification it sends carries this id.
            ProcessId = processId;
        }

        /// <summary>
        /// Gets the process id of process that is using this LogWriter.
        /// </summary>
        public Guid ProcessId { get; private set; }

        /// <summary>
        /// Gets or sets the callback for when a log is written to.
        /// </summary>
        public Action<ILogNotification> WriteLogCallback { get; set; }

        /// <summary>
        /// Writes a delimiter log. Used to separate operations in the log.
        /// </summary>
        /// <param name="userId">The id of the user performing the operation this delimiter is used for.</param>
        /// <param name="sessionId">The id of the currently logged in session.</param>
        /// <param name="message">A message written to the log explaining the delimiter.</param>
        public void WriteDelimiter(Guid userId, string sessionId, string message)
        {
            // With no callback set, the entry is dropped without error.
            if (WriteLogCallback != null)
            {
                // The callback runs synchronously on the calling thread, so a slow or throwing
                // callback delays or fails the operation being logged. Delimiters belong to no
                // request, so RequestMessageId is Guid.Empty.
                WriteLogCallback(new LogNotification
                {
                    ProcessId = this.ProcessId,
                    Message = message,
                    SeverityLevel = LogEventLevel.Information,
                    TimeUtc = DateTime.UtcNow,
                    UserId = userId,
                    SessionId = sessionId,
                    RequestMessageId = Guid.Empty,
                    EventType = LogEventType.Delimiter,
                    Exception = null
                });
            }
        }

        /// <summary>
        /// Writes a log event with a severity level of information.
        /// </summary>
        /// <param name="userId">The id of the user performing the operation this event is used for.</param>
        /// <param name="sessionId">The id of the currently logged in session.</param>
        /// <param name="requestMessageId">The id of the transfer that triggered this event.</param>
        /// <param name="message">A message explaining what the event was, can be an empty string if unused.</param>
        /// <param name="severityLevel">The level of severity of this log event, defaults to information.</param>
        public void WriteEvent(Guid userId, string sessionId, Guid requestMessageId, string message, LogEventLevel severityLevel = LogEventLevel.Information)
        {
            if (WriteLogCallback != null)
            {
                // TimeUtc is taken when this method runs, not when the logged event happened.
                WriteLogCallback(new LogNotification
                {
                    ProcessId = this.ProcessId,
                    Message = message,
                    SeverityLevel = severityLevel,
                    TimeUtc = DateTime.UtcNow,
                    UserId = userId,
                    SessionId = sessionId,
                    RequestMessageId = requestMessageId,
                    EventType = LogEventType.TimestampEvent,
                    Exception = null
                });
            }
        }

        /// <summary>
        /// Writes the exception to the log, includes the inner exception if one exists.
        /// </summary>
        /// <param name="userId">The id of the user performing the operation that caused the exception.</param>
        /// <param name="sessionId">The id of the currently logged in session.</param>
        /// <param name="requestMessageId">The id of the transfer where the exception happened.</param>
        /// <param name="command">The command used when the exception happened.</param>
        /// <param name="ex">The exception that happened.</param>
        public void WriteLogException(Guid userId, string sessionId, Guid requestMessageId, string command, Exception ex)
        {
            if (WriteLogCallback != null)
            {
                // ex is read only when a callback is set, and then a null ex throws
                // NullReferenceException from ex.Message. The whole exception is passed on, so its
                // inner exceptions stay reachable.
                WriteLogCallback(new LogNotification
                {
                    ProcessId = this.ProcessId,
                    Message = ex.Message,
                    SeverityLevel = LogEventLevel.Error,
                    TimeUtc = DateTime.UtcNow,
                    UserId = userId,
                    SessionId = sessionId,
                    RequestMessageId = requestMessageId,
                    EventType = LogEventType.Exception,
                    Exception = ex
                });
            }
        }
    }
}
