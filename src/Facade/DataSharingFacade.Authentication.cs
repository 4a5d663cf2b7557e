/*
 * Opens and closes a user session with the remote service for this facade. BeginUserSession first
 * clears the session id, session timer, current user and per-command timeout table. It then sends
 * a start query carrying client and domain info and any cache or local storage status. On success
 * it stores the returned user, session id, a fresh session cache and the server's per-command
 * timeouts, and starts the session timer that later queries report from. CloseUserSession sends a
 * one-way close message, and both methods pass caught exceptions to HandleException together with
 * their result object.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Tekla.DataSharing.DataTransfer;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.Facade
{
  partial class DataSharingFacade
  {
    /// <returns>SessionResult class object</returns>
    /// <exception cref="System.ObjectDisposedException"></exception>
    public async Task<ISessionResult> BeginUserSession(
      string clientApplicationName, string clientApplicationVersion,
      IServiceStatus cacheServiceStatus, IServiceStatus localStorageStatus)
    {
      // The delimiter is written before the disposal check, so even a call on a disposed facade
      // leaves a marker in the log.
      _logWriter.WriteDelimiter(UserId, SessionId, "BeginUserSession");

      var result = new SessionResult();
      try
      {
        // This throw sits inside the try, so it is caught below and passed to HandleException with
        // the result.
        if (_disposed) { throw new ObjectDisposedException(GetType().FullName); }

        ClientApplicationName = clientApplicationName;
        ClientApplicationVersion = clientApplicationVersion;
        CacheServiceStatus = cacheServiceStatus;
        LocalStorageStatus = localStorageStatus;
        // Clearing these first means a failed start leaves no earlier session id behind, and the
        // send helpers report SessionTimerTicks as 0 while the timer is null.
        SessionId = string.Empty;
        SessionTimer = null;

        // Identifier and version are joined by a single space; the same string goes to the query
        // constructor and to DomainFacadeInfo.
        var domainInfo = $"{DomainIdentifier} {DomainFacadeVersion}";
        var clientInfo = $"{ClientApplicationName} {ClientApplicationVersion}";

        var commandId = Guid.NewGuid();
        // The timeout is looked up before the per-command table is cleared further down.
        int timeoutSeconds = GetQueryTimeoutSeconds("BeginUserSession");
        _logWriter.WriteEvent(UserId, SessionId, commandId, $"BeginUserSession{Environment.NewLine}{clientInfo}, {domainInfo}, waiting for reply {timeoutSeconds} s", LogEventLevel.Information);

        var stopWatch = StartTimer();

        CurrentUser = null;
        var query = new UserSessionStartQuery("StartUserSession", Version, domainInfo, commandId)
        {
          CurrentUserId = UserId,
          ClientVersion = Version.ToString(),
          ClientProcessId = ProcessId,
          DomainFacadeInfo = domainInfo
        };

        query.Parameters.Add("SessionId", "Requested");
        // Each status entry is optional; its value is the address and version joined by a space,
        // and the error entry is added only when the message is not blank.
        if (CacheServiceStatus != null)
        {
          query.Parameters.Add("CacheService", CacheServiceStatus.ServiceAddress + " " + CacheServiceStatus.ServiceVersion);
          if (!string.IsNullOrWhiteSpace(CacheServiceStatus.ErrorMessage))
          {
            query.Parameters.Add("CacheServiceError", CacheServiceStatus.ErrorMessage);
          }
        }
        if (LocalStorageStatus != null)
        {
          query.Parameters.Add("LocalStorage", LocalStorageStatus.ServiceAddress + " " + LocalStorageStatus.ServiceVersion);
          if (!string.IsNullOrWhiteSpace(LocalStorageStatus.ErrorMessage))
          {
            query.Parameters.Add("LocalStorageError", LocalStorageStatus.ErrorMessage);
          }
        }

        // Cleared before sending, so if the start fails the table stays empty instead of keeping
        // the previous session's values.
        _timeoutSecondsByCommand.Clear();

        var queryResult = await SendQuery<IUserSessionStartQueryResult>(query, timeoutSeconds).ConfigureAwait(false);
        // Session state is filled in only when QuerySucceeded accepts the reply; otherwise the
        // result is returned as QuerySucceeded left it.
        if (QuerySucceeded(query, queryResult, result))
        {
          CurrentUser = DtToDsTypesFactory.CreateUser(queryResult.User);
          // A reply without a SessionId entry leaves the session id empty.
          SessionId = queryResult.Parameters.ContainsKey("SessionId") ? queryResult.Parameters["SessionId"] : string.Empty;
          SessionTimer = new DsStopwatch(); // start timing here

          var sb = new StringBuilder();
          // The catch-all keeps a failure while building this log text from aborting an otherwise
          // successful session start.
          try
          {
            sb.Append(Environment.NewLine + "User session started for the user: ");
            sb.Append(Environment.NewLine + "-UserId     : " + CurrentUser.Id);
            sb.Append(Environment.NewLine + "-Email      : " + CurrentUser.Email);
            sb.Append(Environment.NewLine + "-FirstName  : " + CurrentUser.FirstName);
            sb.Append(Environment.NewLine + "-LastName   : " + CurrentUser.LastName);
            sb.Append(Environment.NewLine + "-CompanyId  : " + CurrentUser.CompanyId);
            sb.Append(Environment.NewLine + "-CompanyName: " + CurrentUser.CompanyName);
            sb.Append(Environment.NewLine + "-CountryCode: " + CurrentUser.CountryCode);

            _logWriter.WriteEvent(CurrentUser.Id, SessionId, commandId, sb.ToString(), LogEventLevel.Information);
          }
          catch { } // ignore

          // Each successful start gets a new cache, so nothing cached in an earlier session
          // carries over.
          _sessionCache = new SessionCache();

          // A reply with no timeout table leaves the facade's table empty.
          if (queryResult.ClientTimeoutSecondsByCommand != null)
          {
            foreach (var kvp in queryResult.ClientTimeoutSecondsByCommand)
            {
              _timeoutSecondsByCommand.Add(kvp.Key, kvp.Value); // copy timeout by command to facade
            }
          }

          var serviceInfo = queryResult.ServiceVersion;

          result.User = CurrentUser;
          // The elapsed time covers everything from StartTimer above, including the round trip to
          // the service.
          _logWriter.WriteEvent(
            UserId, SessionId, commandId,
            $"StartUserSession (DataSharingFacade {Version}, Service {serviceInfo}): {StopTimer(stopWatch).TotalMilliseconds:0} ms",
            LogEventLevel.Information);
        }
      }
      catch (DataSharingFacadeException sessionException)
      {
        HandleException("BeginUserSession", sessionException, result);
      }
      catch (Exception exception)
      {
        HandleException("BeginUserSession", exception, result);
      }

      return result;
    }

    public async Task<IResult> CloseUserSession()
    {
      var commandId = Guid.NewGuid();
      _logWriter.WriteEvent(UserId, SessionId, commandId, "CloseUserSession...", LogEventLevel.Information);

      // Success is set as soon as the close message has been handed off; no reply is awaited.
      var result = new Result();
      var timer = StartTimer();
      try
      {
        var query = new UserSessionQuery("CloseUserSession", commandId)
        {
          CurrentUserId = UserId,
          ClientVersion = Version.ToString(),
          ClientProcessId = ProcessId
        };
        // SessionId, CurrentUser and SessionTimer are not cleared here, so they still hold the
        // closed session's values.
        await SendAsync(query).ConfigureAwait(false);

        result.Success = true;
      }
      catch (Exception exception)
      {
        HandleException("CloseUserSession", exception, result);
      }

      // Timing is logged whether or not the send failed.
      _logWriter.WriteEvent(UserId, SessionId, commandId, $"CloseUserSession: {StopTimer(timer).TotalMilliseconds:0} ms", LogEventLevel.Information);

      return result;
    }
  }
}
