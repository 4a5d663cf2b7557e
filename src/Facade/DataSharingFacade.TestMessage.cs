/*
 * Sends a test message to the service as a query and returns its response message in a TestResult.
 * It follows the same order as the status update: facade check, argument check, log, cancellation
 * check, timed send, then success check. The facade check, argument check and send all run inside
 * one try, so failures, including cancellation, are handed to HandleException rather than thrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Tekla.DataSharing.DataTransfer;

namespace Tekla.DataSharing.Facade
{
    public sealed partial class DataSharingFacade
    {
        public async Task<ITestResult> SendTest(string command, string testMessage, CancellationToken cancellationToken)
        {
            TestResult result = new TestResult();
            try
            {
                Guid testId = Guid.NewGuid();
                CheckFacadeStatus(result);

                if (result.Success)
                {
                    // A whitespace-only test message throws here and is caught below.
                    if (String.IsNullOrWhiteSpace(testMessage))
                        throw new ArgumentNullException("testMessage");

                    int timeoutSeconds = GetQueryTimeoutSeconds(command);
                    _logWriter.WriteEvent(UserId, SessionId, testId, String.Format("{0}: {1}, waiting for reply {2} s", command, testMessage, timeoutSeconds), LogEventLevel.Information);

                    cancellationToken.ThrowIfCancellationRequested();

                    DsStopwatch start = StartTimer();
                    TestQuery query = new TestQuery(command, testMessage, testId);
                    query.ClientVersion = Version.ToString();
                    query.CurrentUserId = UserId;
                    query.ClientProcessId = ProcessId;

                    ITestQueryResult queryResult = await SendQuery<ITestQueryResult>(query, timeoutSeconds).ConfigureAwait(false);

                    if (QuerySucceeded(query, queryResult, result))
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        string serviceVersion = queryResult.ServiceVersion;
                        // The response is copied only when QuerySucceeded returns true, so on
                        // failure ResponseMessage keeps the value TestResult was created with.
                        result.ResponseMessage = queryResult.ResponseMessage;

                        _logWriter.WriteEvent(UserId, SessionId, testId, String.Format("{0} (DataSharingFacade {1}, Service {2}): {3:0} ms", command, Version, serviceVersion, StopTimer(start).TotalMilliseconds), LogEventLevel.Information);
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
