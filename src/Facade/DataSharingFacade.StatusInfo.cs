/*
 * Sends a status message to the service as a query and waits for the reply, logging the outgoing
 * message and, on success, the service version and elapsed milliseconds. A facade status check
 * gates the work, one new ID ties the query to both log entries, and exceptions, including
 * cancellation and bad arguments, go to HandleException with the result, which is then returned.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Tekla.DataSharing.DataTransfer;

namespace Tekla.DataSharing.Facade
{
    public sealed partial class DataSharingFacade
    {
        public async Task<IResult> UpdateStatusInfo(string command, string statusMessage, CancellationToken cancellationToken)
        {
            Result result = new Result();
            try
            {
                Guid queryId = Guid.NewGuid();
                CheckFacadeStatus(result);

                if (result.Success)
                {
                    // A whitespace-only message also throws here, so it reaches the catch block
                    // instead of being sent.
                    if (String.IsNullOrWhiteSpace(statusMessage))
                        throw new ArgumentNullException("statusMessage");

                    int timeoutSeconds = GetQueryTimeoutSeconds(command);
                    _logWriter.WriteEvent(UserId, SessionId, queryId, String.Format("{0}: {1}, waiting for reply {2} s", command, statusMessage, timeoutSeconds), LogEventLevel.Information);

                    // The token is checked only here and after the reply; SendQuery is not given
                    // it, so a cancel during the wait is seen only after SendQuery returns.
                    cancellationToken.ThrowIfCancellationRequested();

                    DsStopwatch start = StartTimer();
                    StatusInfoQuery query = new StatusInfoQuery(command, statusMessage, queryId);
                    query.ClientVersion = Version.ToString();
                    query.CurrentUserId = UserId;
                    query.ClientProcessId = ProcessId;

                    IStatusInfoQueryResult queryResult = await SendQuery<IStatusInfoQueryResult>(query, timeoutSeconds).ConfigureAwait(false);

                    if (QuerySucceeded(query, queryResult, result))
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        string serviceVersion = queryResult.ServiceVersion;

                        _logWriter.WriteEvent(UserId, SessionId, queryId, String.Format("{0} (DataSharingFacade {1}, Service {2}): {3:0} ms", command, Version, serviceVersion, StopTimer(start).TotalMilliseconds), LogEventLevel.Information);
                    }
                }
            }
            catch (Exception exc)
            {
                HandleException(command, exc, result);
            }
            return result;
        }
    }
}
