/*
 * Sends queries from the facade through the messaging layer and handles incoming data version
 * notifications. The three send paths stamp each query's parameter map with domain identifier,
 * facade version and client application name and version (only where the caller has not set them)
 * plus the current session timer ticks. They then pass it to a lower-level SendAsync overload; the
 * query variants wait for a typed reply within a timeout in seconds. StartTest follows the usual
 * query pattern: check facade status, send, copy reply fields into the result. Incoming channel
 * messages are reduced to data version notifications, logged and forwarded one by one to
 * OnDataVersionNotification.
 */
using System;
using System.Threading.Tasks;
using Tekla.Technology.Messaging;
using System.Threading;
using Tekla.DataSharing.DataTransfer;

namespace Tekla.DataSharing.Facade
{
  partial class DataSharingFacade
  {
    /// <summary>
    /// Multiplying by 100.0 first makes the division floating point; Math.Round then rounds to
    /// even, so 1 of 8 gives 12.5 and rounds to 12, while a zero full returns 0.
    /// </summary>
    private double CalculatePercentage(long value, long full)
    {
      var percentage = 0.0;
      if (full != 0)
      {
        percentage = Math.Round(100.0 * value / full);
      }

      return percentage;
    }

    /// <summary>
    /// Messages that are not EventMessage, notifications of other types and ones the factory turns
    /// into null are all skipped; each remaining notification is logged and dispatched separately
    /// under the message's id.
    /// </summary>
    private async Task OnDataVersionNotificationChannelMessage(IMessage message)
    {
      // format and log incoming notifications
      var dataEventChannelMessage = message as EventMessage;
      if (dataEventChannelMessage != null)
      {
        var channelName = dataEventChannelMessage.ChannelName;

        foreach (var dtNotification in dataEventChannelMessage.Notifications)
        {
          if (dtNotification is Tekla.DataSharing.DataTransfer.DataVersionNotification)
          {
            var notification = DtToDsTypesFactory.CreateDataVersionNotification(dtNotification as Tekla.DataSharing.DataTransfer.DataVersionNotification);
            if (notification != null)
            {
              _logWriter.WriteDelimiter(UserId, SessionId, "OnDataEventChannelMessage");
              _logWriter.WriteEvent(UserId, SessionId, message.Id, $"OnDataEventChannelMessage: {nameof(Tekla.DataSharing.DataTransfer.DataVersionNotification)} received on channel {channelName}", LogEventLevel.Information);

              OnDataVersionNotification(message.Id, notification);
            }
          }
        }
      }
    }

    public async Task<IStartTestResult> StartTest(Guid testId, string testName, TimeSpan testDuration, TimeSpan testSleep)
    {
      const string queryType = "StartTest";
      Guid commandId;
      StartTestResult result;

      commandId = Guid.NewGuid();
      // The result carries the requested test id from the start, so even a failed call returns it.
      result = new StartTestResult(testId);
      try
      {
        // CheckFacadeStatus decides result.Success; when it is false no query is sent and the
        // result is returned as is.
        CheckFacadeStatus(result);
        if (result.Success)
        {
          var timeoutSeconds = GetQueryTimeoutSeconds(queryType);
          _logWriter.WriteEvent(UserId, SessionId, commandId, $"{queryType}: {testName}, test id {testId}, waiting for reply {timeoutSeconds} s", LogEventLevel.Information);
          var stopWatch = StartTimer();
          var query = new TestAppQuery(queryType, testId, commandId)
          {
            CurrentUserId = UserId,
            ClientVersion = Version.ToString(),
            ClientProcessId = ProcessId,
            TestName = testName,
            TestDurationTicks = testDuration.Ticks,
            TestSleepTicks = testSleep.Ticks
          };
          var queryResult = await SendQuery<ITestAppQueryResult>(query, timeoutSeconds).ConfigureAwait(false);
          if (QuerySucceeded(query, queryResult, result))
          {
            result.TestId = queryResult.TestId;
            result.TestName = queryResult.TestName;
            result.TestDescription = queryResult.TestDescription;
            result.IsRunning = queryResult.IsRunning;
            // Ticks are rebuilt into DateTime values and only marked as UTC, not shifted; zero
            // ticks gives DateTime.MinValue in UTC.
            var start = new DateTime(queryResult.StartTimeUtcTicks);
            result.StartTimeUtc = DateTime.SpecifyKind(start, DateTimeKind.Utc);
            var stop = new DateTime(queryResult.StopTimeUtcTicks);
            result.StopTimeUtc = DateTime.SpecifyKind(stop, DateTimeKind.Utc);
            result.TestTimeRemaining = new TimeSpan(queryResult.TestTimeRemainingTicks);
            _logWriter.WriteEvent(UserId, SessionId, commandId, $"{queryType}: {StopTimer(stopWatch).TotalMilliseconds:0} ms", LogEventLevel.Information);
          }
        }
      }
      catch (Exception exception)
      {
        HandleException(queryType, exception, result);
      }
      return result;
    }

    private async Task SendAsync(Query query)
    {
      if (query == null) { throw new System.ArgumentNullException(nameof(query)); }

      // Defaults are added only when absent, so values a caller placed in Parameters take
      // precedence.
      if (!query.Parameters.ContainsKey("DomainIdentifier")) { query.Parameters.Add("DomainIdentifier", DomainIdentifier); }
      if (!query.Parameters.ContainsKey("DomainFacadeVersion")) { query.Parameters.Add("DomainFacadeVersion", DomainFacadeVersion.ToString()); }
      if (!query.Parameters.ContainsKey("ClientApplicationName")) { query.Parameters.Add("ClientApplicationName", ClientApplicationName); }
      if (!query.Parameters.ContainsKey("ClientApplicationVersion")) { query.Parameters.Add("ClientApplicationVersion", ClientApplicationVersion); }

      // The ticks are sent as a decimal string, and 0 is sent before any session has started.
      var currentSessionTimerTicks = ((SessionTimer == null) ? 0 : SessionTimer.ElapsedTicks);
      query.Parameters.Add("SessionTimerTicks", currentSessionTimerTicks.ToString());

      // The cast selects the IMessage overload; without it the call would bind back to this same
      // method.
      await SendAsync((IMessage)query).ConfigureAwait(false);
    }

    private async Task<T> SendQuery<T>(Query query, int timeoutSeconds)
      where T : IQueryResult
    {
      if (query == null) { throw new System.ArgumentNullException(nameof(query)); }
      // A zero timeout is rejected before anything is sent, while negative values pass through.
      if (timeoutSeconds == 0) { throw new System.ArgumentNullException(nameof(timeoutSeconds)); }

      if (!query.Parameters.ContainsKey("DomainIdentifier")) { query.Parameters.Add("DomainIdentifier", DomainIdentifier); }
      if (!query.Parameters.ContainsKey("DomainFacadeVersion")) { query.Parameters.Add("DomainFacadeVersion", DomainFacadeVersion.ToString()); }
      if (!query.Parameters.ContainsKey("ClientApplicationName")) { query.Parameters.Add("ClientApplicationName", ClientApplicationName); }
      if (!query.Parameters.ContainsKey("ClientApplicationVersion")) { query.Parameters.Add("ClientApplicationVersion", ClientApplicationVersion); }

      var currentSessionTimerTicks = ((SessionTimer == null) ? 0 : SessionTimer.ElapsedTicks);
      query.Parameters.Add("SessionTimerTicks", currentSessionTimerTicks.ToString());

      // The generic overload waits for a reply of type T within the given seconds.
      return await SendAsync<T>(query, timeoutSeconds).ConfigureAwait(false);
    }

    public async Task<T> SendListQuery<T>(IListQuery query, int timeoutSeconds, CancellationToken cancellationToken)
      where T : IListQueryResult
    {
      if (query == null) { throw new System.ArgumentNullException(nameof(query)); }
      if (timeoutSeconds == 0) { throw new System.ArgumentNullException(nameof(timeoutSeconds)); }

      if (!query.Parameters.ContainsKey("DomainIdentifier")) { query.Parameters.Add("DomainIdentifier", DomainIdentifier); }
      if (!query.Parameters.ContainsKey("DomainFacadeVersion")) { query.Parameters.Add("DomainFacadeVersion", DomainFacadeVersion.ToString()); }
      if (!query.Parameters.ContainsKey("ClientApplicationName")) { query.Parameters.Add("ClientApplicationName", ClientApplicationName); }
      if (!query.Parameters.ContainsKey("ClientApplicationVersion")) { query.Parameters.Add("ClientApplicationVersion", ClientApplicationVersion); }

      var currentSessionTimerTicks = ((SessionTimer == null) ? 0 : SessionTimer.ElapsedTicks);
      query.Parameters.Add("SessionTimerTicks", currentSessionTimerTicks.ToString());

      // Cancellation is checked once, after stamping and before sending; the token is not passed
      // to the send, so it has no effect once the wait has begun.
      cancellationToken.ThrowIfCancellationRequested();

      return await SendAsync<T>(query, timeoutSeconds).ConfigureAwait(false);
    }
  }
}
