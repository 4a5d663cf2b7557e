using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Tekla.DataSharing.DataTransfer;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// DataSharingFacade class.
    /// </summary>
    public sealed partial class DataSharingFacade : FeatureFacadeBase, IFeatureFacade, IAuthentication, IAuthorization, IDataExplorer, IDisposable, IDataSharing, ITestApplication
    {
        /// <summary>
        /// Executes the query specified by command parameter.
        /// </summary>
        /// <param name="command">The name of the query.</param>
        /// <param name="dataId">Identifier of the data.</param>
        /// <param name="cancellationToken">Token indicating if user (or framework) requested cancellation.</param>
        /// <returns>Result of the query.</returns>
        private async Task<IDataResult> ExecuteQueryAsync(string command, Guid dataId, CancellationToken cancellationToken)
        {
            // The correlation id is created before any check so every log line for this one
            // request shares it, including those written on failure paths.
            var correlationId = Guid.NewGuid();
            var result = new DataResult(dataId);
            try
            {
                // Make sure that communication channel has been set.
                CheckFacadeStatus(result);
                // CheckFacadeStatus records a missing channel on the result instead of throwing,
                // so everything that talks to the service is skipped when Success is not true.
                if (result.Success == true)
                {
                    // An empty id is reported as ArgumentNullException; it is caught below and
                    // turned into a failed result, so callers never see it thrown.
                    if (dataId == Guid.Empty)
                    {
                        throw new ArgumentNullException("dataId");
                    }
                    // Get execution timeout from data sharing service.
                    int timeout = GetQueryTimeoutSeconds(command);
                    _logWriter.WriteEvent(
                        UserId,
                        SessionId,
                        correlationId,
                        string.Format("{0}: data {1}, waiting for reply {2} s", command, dataId, timeout),
                        LogEventLevel.Information);
     
                    // Checked only after logging and before the timer starts, so a cancelled
                    // request still leaves its intent in the log but sends nothing.
                    cancellationToken.ThrowIfCancellationRequested();

                    var timer = StartTimer();

                    // Send asynchronous query.
                    var query = new ListDataQuery(command, dataId, correlationId)
                    {
                        CurrentUserId = UserId,
                        ClientVersion = Version.ToString(),
                        ClientProcessId = ProcessId
                    };
                    // ConfigureAwait(false) means the rest of this method may run on a pool
                    // thread; code after this await must not rely on the caller's synchronization
                    // context.
                    IListDataQueryResult res = await SendListQuery<IListDataQueryResult>(query, timeout, cancellationToken).ConfigureAwait(false);
                    
                    // Process the result.
                    if (QuerySucceeded(query, res, result) == true)
                    {
                        // Cancellation is checked again after the reply so a request cancelled
                        // while waiting does not update the session cache or the result.
                        cancellationToken.ThrowIfCancellationRequested();
                        // Client can create only a single data.
                        result.Data = DtToDsTypesFactory.CreateData(res.DataList.First(), res.Users);
                        // Version stamps are cached so a later parameterized command for the same
                        // data can send them when the data carries none of its own.
                        _sessionCache.AddOrUpdateVersionTimestamps(result.Data);
                        _logWriter.WriteEvent(
                            UserId,
                            SessionId,
                            correlationId,
                            string.Format("{0}: {1:0} ms", command, StopTimer(timer).TotalMilliseconds),
                            LogEventLevel.Information);
                    }
                }
            }
            catch (Exception exception)
            {
                // Every failure, including argument errors, cancellation and timeouts, is turned
                // into result state here; the method always returns a result and never throws.
                HandleException(command, exception, result);
                
            }
            return result;
        }

        /// <summary>
        /// Executes the list query.
        /// </summary>
        /// <param name="command">The name of the query.</param>
        /// <param name="dataType">Type of the listed data.</param>
        /// <param name="tagFilter">Filter for the tags of the listed data.</param>
        /// <param name="skip">Modifier of OFFSET for query.</param>
        /// <param name="take">Modifier of LIMIT for query.</param>
        /// <param name="cancellationToken">Token indicating if user (or framework) requested cancellation.</param>
        /// <returns>Result of the query.</returns>
        private async Task<IDataListResult> ExecuteListQueryAsync(string command, string dataType, string tagFilter, int skip, int take, CancellationToken cancellationToken)
        {
            // The result is built before the try block so that the catch handler always has an
            // object to record the failure on.
            var result = new DataListResult ();
            try
            {
                var correlationId = Guid.NewGuid();

                // Make sure that communication channel has been set.
                CheckFacadeStatus(result);
                if (result.Success == true)
                {
                    // Get execution timeout from data sharing service.
                    int timeout = GetQueryTimeoutSeconds(command);
                    _logWriter.WriteEvent(
                        UserId,
                        SessionId,
                        correlationId,
                        string.Format("{0}: skip {1}, take {2}, waiting for reply {3} s", command, skip, take, timeout),
                        LogEventLevel.Information);

                    // Checked before the timer starts, so the logged duration covers only the
                    // round trip to the service.
                    cancellationToken.ThrowIfCancellationRequested();

                    var timer = StartTimer();

                    // Send asynchronous query.
                    var query = new ListDataQuery(command, skip, take, correlationId)
                    {   
                        CurrentUserId = UserId,
                        ClientVersion = Version.ToString(),
                        ClientProcessId = ProcessId,
                        DataType = dataType,
                        TagFilter = tagFilter
                    };
                    // Unlike the single-item commands, list queries pass the cancellation token to
                    // the send itself, so they can be abandoned while waiting.
                    IListDataQueryResult res = await SendListQuery<IListDataQueryResult>(query, timeout, cancellationToken).ConfigureAwait(false);

                    // Process the result.
                    if (QuerySucceeded(query, res, result) == true)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        // The reply is appended to the result's list, and the item count in the
                        // log is taken after this step.
                        result.DataList.Append(res);
                        // Every listed item refreshes its cached version stamp, so a later update
                        // of any of them can attach the latest known version.
                        _sessionCache.AddOrUpdateVersionTimestamps(result.DataList);
                        _logWriter.WriteEvent(
                            UserId,
                            SessionId,
                            correlationId,
                            string.Format("{0}: {1:0} ms, {2} items", command, StopTimer(timer).TotalMilliseconds, result.DataList.Count),
                            LogEventLevel.Information);
                    }
                }
            }
            catch (Exception exception)
            {
                HandleException(command, exception, result);
            }
            return result;
        }
        
        /// <summary>
        /// Executes the parameterized command query.
        /// </summary>
        /// <param name="command">The name of the query.</param>
        /// <param name="data">Instance of data used as a parameter.</param>
        /// <param name="cancellationToken">Token indicating if user (or framework) requested cancellation.</param>
        /// <returns>Result of the query.</returns>
        private async Task<IDataResult> ExecuteQueryAsync(string command, IData data, CancellationToken cancellationToken)
        {
            var correlationId = Guid.NewGuid();
            // The result id is read before the null check, with Guid.Empty standing in when data
            // is null, so a failed result can still be built and returned.
            var result = new DataResult(data == null ? Guid.Empty : data.Id);
            try
            {
                // Make sure that communication channel has been set             
                CheckFacadeStatus(result);
                if (result.Success == true)
                {
                    // The null check runs only after the channel check, so with no channel the
                    // result reports the channel problem rather than the missing argument.
                    if (data == null)
                    {
                        throw new ArgumentNullException("data");
                    }
                    // Get execution timeout from data sharing service. 
                    int timeout = GetQueryTimeoutSeconds(command);
                    // data.Id is safe to read here because the null case has already thrown.
                    _logWriter.WriteEvent(
                        UserId,
                        SessionId,
                        correlationId,
                        string.Format("{0}: data {1}, waiting for reply {2} s", command, data.Id, timeout),
                        LogEventLevel.Information);

                    // Check tags.
                    CheckDataTags(data);

                    cancellationToken.ThrowIfCancellationRequested();

                    var timer = StartTimer();

                    // The outgoing copy is built from the caller's object, and the version stamp
                    // is set on that copy rather than on the caller's data.
                    var outgoingData = DsToDtTypesFactory.CreateData(data);
                    // Attach version timestamps.
                    outgoingData.VersionTimestamp = data.VersionTimestamp ?? _sessionCache.GetVersionTimestamp(data);

                    // Send asynchronous query.
                    var query = new DataQuery(command, outgoingData, correlationId)
                    {                     
                        CurrentUserId = UserId,
                        ClientVersion = Version.ToString(),
                        ClientProcessId = ProcessId
                    };
                    // SendQuery gets no cancellation token, so cancelling does not stop the wait;
                    // the token is only checked again once the reply arrives.
                    IDataQueryResult res = await SendQuery<IDataQueryResult>(query, timeout).ConfigureAwait(false);

                    // Process the response.
                    if (QuerySucceeded(query, res, result) == true)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        // Note that the command sent data, but got a separate data collection as a response.
                        result.Data = DtToDsTypesFactory.CreateData(res.Data,res.Users);
                        _sessionCache.AddOrUpdateVersionTimestamps(result.Data);
                        _logWriter.WriteEvent(
                            UserId,
                            SessionId,
                            correlationId,
                            string.Format("{0}: {1:0} ms", command, StopTimer(timer).TotalMilliseconds),
                            LogEventLevel.Information);
                    }
                }                      
            }
            catch (Exception exception)
            {
                HandleException(command, exception, result);
            }
            return result;
        }

        /// <summary>
        /// Executes the data query for the data specified by its identifier.
        /// </summary>
        /// <param name="command">The name of the query.</param>
        /// <param name="dataId">Identifier of the data.</param>
        /// <param name="cancellationToken">Token indicating if user (or framework) requested cancellation.</param>
        /// <returns>Result of the query.</returns>
        private async Task<IDataResult> ExecuteDataQueryAsync(string command, Guid dataId, CancellationToken cancellationToken)
        {
            // Same flow as the list-based single fetch, but it uses DataQuery and reads res.Data
            // directly, so an empty reply does not go through First.
            var result = new DataResult(dataId);
            try
            {
                var correlationId = Guid.NewGuid();

                // Make sure that communication channel has been set.
                CheckFacadeStatus(result);
                if (result.Success == true)
                {
                    if (dataId == Guid.Empty)
                    {
                        throw new ArgumentNullException("dataId");
                    }
                    // Get execution timeout from data sharing service.
                    int timeout = GetQueryTimeoutSeconds(command);
                    _logWriter.WriteEvent(
                        UserId,
                        SessionId,
                        correlationId,
                        string.Format("{0}: data {1}, waiting for reply {2} s", command, dataId, timeout),
                        LogEventLevel.Information);

                    cancellationToken.ThrowIfCancellationRequested();

                    var timer = StartTimer();

                    // Send asynchronous query.
                    var query = new DataQuery(command, dataId, correlationId)
                    {
                        CurrentUserId = UserId,
                        ClientVersion = Version.ToString(),
                        ClientProcessId = ProcessId
                    };
                    // As with the parameterized command, the wait cannot be cancelled; only the
                    // check after the reply sees the token.
                    IDataQueryResult res = await SendQuery<IDataQueryResult>(query, timeout).ConfigureAwait(false);

                    // Process the response.
                    if (QuerySucceeded(query, res, result) == true)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        result.Data = DtToDsTypesFactory.CreateData(res.Data, res.Users);
                        _sessionCache.AddOrUpdateVersionTimestamps(result.Data);
                        _logWriter.WriteEvent(
                            UserId,
                            SessionId,
                            correlationId,
                            string.Format("{0}: {1:0} ms", command, StopTimer(timer).TotalMilliseconds),
                            LogEventLevel.Information);
                    }
                }
            }
            catch (Exception exception)
            {
                HandleException(command, exception, result);
            }
            return result;
        }

        /// <summary>
        /// Executes the list versions query.
        /// </summary>
        /// <param name="command">The name of the query.</param>
        /// <param name="dataId">Identifier of the data.</param>
        /// <param name="baselineDataVersionId">Identifier of the baseline version.</param>
        /// <param name="targetDataVersionId">Identifier of the target version.</param>
        /// <param name="cancellationToken">Token indicating if user (or framework) requested cancellation.</param>
        /// <returns>Result of the query.</returns>
        private async Task<IDataVersionListResult> ExecuteListDataVersionsQueryAsync(
            string command, Guid dataId, Guid baselineDataVersionId, Guid targetDataVersionId, CancellationToken cancellationToken)
        {
            var result = new DataVersionListResult(dataId);
            try
            {
                var correlationId = Guid.NewGuid();
                // Make sure that communication channel has been set.
                CheckFacadeStatus(result);
                if (result.Success == true)
                {
                    if (dataId == Guid.Empty)
                    {
                        throw new ArgumentNullException("dataId");
                    }
                    // Get execution timeout from data sharing service.
                    int timeout = GetQueryTimeoutSeconds(command);
                    _logWriter.WriteEvent(
                        UserId,
                        SessionId,
                        correlationId,
                        string.Format("{0}: data {1}, baseline {2}{3}target {4}, waiting for reply {5} s", command, dataId, baselineDataVersionId, Environment.NewLine, targetDataVersionId, timeout),
                        LogEventLevel.Information);
     
                    cancellationToken.ThrowIfCancellationRequested();

                    var timer = StartTimer();

                    // Send asynchronous query.
                    var query = new ListDataVersionsQuery(command, dataId, 0, int.MaxValue, correlationId)
                    {
                        CurrentUserId = UserId,
                        ClientVersion = Version.ToString(),
                        ClientProcessId = ProcessId,
                        BaselineDataVersionId = baselineDataVersionId,
                        TargetDataVersionId = targetDataVersionId
                    };
                    IListDataVersionsQueryResult res = await SendListQuery<IListDataVersionsQueryResult>(query, timeout, cancellationToken).ConfigureAwait(false);

                    // Process the result.
                    if (QuerySucceeded(query, res, result) == true)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        // Version lists are not put into the session cache; only data items update
                        // the stored stamps.
                        result.DataVersionList.Append(res);
                        _logWriter.WriteEvent(
                            UserId,
                            SessionId,
                            correlationId,
                            string.Format("{0}: {1:0} ms, {2} items", command, StopTimer(timer).TotalMilliseconds, result.DataVersionList.Count),
                            LogEventLevel.Information);
                    }
                }
            }
            catch (Exception exception)
            {
                HandleException(command, exception, result);
            }
            return result;
        }

        /// <summary>
        /// Executes the list data versions query.
        /// </summary>
        /// <param name="command">The name of the query.</param>
        /// <param name="dataId">Identifier of the data.</param>
        /// <param name="baselineDataVersionNumber">Version number of baseline.</param>
        /// <param name="targetDataVersionNumber">Version number of target.</param>
        /// <param name="cancellationToken">Token indicating if user (or framework) requested cancellation.</param>
        /// <returns>Result of the query.</returns>
        private async Task<IDataVersionListResult> ExecuteListDataVersionsQueryAsync(
            string command, Guid dataId, int baselineDataVersionNumber, int targetDataVersionNumber, CancellationToken cancellationToken)
        {
            var result = new DataVersionListResult(dataId);
            try
            {
                var correlationId = Guid.NewGuid();
                
                // Make sure that communication channel has been set.
                CheckFacadeStatus(result);
                if (result.Success == true)
                {
                    if (dataId == Guid.Empty)
                    {
                        throw new ArgumentNullException("dataId");
                    }

                    // Negative version numbers are rejected on the client; zero is allowed and is
                    // passed to the service as given.
                    if (baselineDataVersionNumber < 0)
                    {
                        throw new ArgumentException("BaselineDataVersionNumber cannot be negative.");
                    }
                    // No order is enforced between baseline and target, so a target below the
                    // baseline is sent to the service unchanged.
                    if (targetDataVersionNumber < 0)
                    {
                        throw new ArgumentException("TargetDataVersionNumber cannot be negative.");
                    }
                    // Get execution timeout from data sharing service.
                    int timeout = GetQueryTimeoutSeconds(command);
                    _logWriter.WriteEvent(
                        UserId,
                        SessionId,
                        correlationId,
                        string.Format("{0}: data {1}, baseline {2}, target {3}, waiting for reply {4} s", command, dataId, baselineDataVersionNumber, targetDataVersionNumber, timeout),
                        LogEventLevel.Information);
     
                    cancellationToken.ThrowIfCancellationRequested();

                    var timer = StartTimer();

                    // Send asynchronous query.
                    var query = new ListDataVersionsQuery(command, dataId, 0, int.MaxValue, correlationId)
                    {
                        CurrentUserId = UserId,
                        ClientVersion = Version.ToString(),
                        ClientProcessId = ProcessId,
                        BaselineDataVersionNumber = baselineDataVersionNumber,
                        TargetDataVersionNumber = targetDataVersionNumber
                    };
                    // A timeout or cancellation during the send surfaces as an exception and is
                    // turned into a failed result by HandleException.
                    IListDataVersionsQueryResult res = await SendListQuery<IListDataVersionsQueryResult>(query, timeout, cancellationToken).ConfigureAwait(false);

                    // Process the result.
                    if (QuerySucceeded(query, res, result) == true)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        result.DataVersionList.Append(res);
                        _logWriter.WriteEvent(
                            UserId,
                            SessionId,
                            correlationId,
                            string.Format("{0}: {1:0} ms, {2} items", command, StopTimer(timer).TotalMilliseconds, result.DataVersionList.Count),
                            LogEventLevel.Information);
                    }
                }
            }
            catch (Exception exception)
            {
                // As in every query here, the caller checks the result's Success instead of
                // catching exceptions.
                HandleException(command, exception, result);
            }
            return result;
        }
    }
}
