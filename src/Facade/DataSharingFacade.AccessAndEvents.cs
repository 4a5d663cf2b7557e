/*
 * Runs the facade's access-list and data-event requests against the backend. Each request builds a
 * query stamped with the current user, client version and process id, sends it with a timeout
 * chosen per command, and turns the reply or any exception into a result object instead of
 * throwing. GetDataOwners and GetUserAccess read access levels on a data item, and
 * GetUsersDataAccessList reuses GetDataOwners with the user's own id. SubscribeDataEvents keeps
 * the subscribed data id, callback and event channel in shared fields, then either maps the
 * channel to a push handler or starts a polling timer whose ticks run OnEventsPollingTime.
 * UnsubscribeDataEvents clears that state, and only acts when it gets the same data id that was
 * subscribed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Tekla.DataSharing.DataTransfer;
using Tekla.Technology.Messaging;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// DataSharing facade provides access to CDE shared data in local and on-premises installations.
    /// </summary>
    public sealed partial class DataSharingFacade : FeatureFacadeBase, IFeatureFacade, IAuthentication, IAuthorization, IDataExplorer, IDisposable, IDataSharing, ITestApplication
    {
        #region Methods

        /// <summary>
        /// Returns one page of access entries for a data item. Every error, including the empty-id
        /// check below, lands in the catch and is recorded through HandleException. The caller
        /// therefore always gets a result object rather than an exception.
        /// </summary>
        private async Task<IUserAccessListResult> GetDataOwners(string command, Guid dataId, int skip, int take, CancellationToken cancellationToken)
        {
            UserAccessListResult result = new UserAccessListResult();
            // One operation id ties the start log, the query and the finish log of this call
            // together.
            var queryOperationId = Guid.NewGuid();

            try
            {
                // CheckFacadeStatus writes into result, and a false Success ends the call before
                // anything is sent.
                CheckFacadeStatus(result);

                if (!result.Success)
                {
                    return result;
                }

                if (dataId == Guid.Empty)
                {
                    // Thrown only so that the catch below turns it into a failed result.
                    throw new ArgumentNullException("dataId");
                }

                // The wait depends on the command name, so callers passing different commands can
                // get different timeouts.
                var queryTimeoutSeconds = GetQueryTimeoutSeconds(command);
                _logWriter.WriteEvent(UserId, SessionId, queryOperationId, String.Format("{0}: data {1}, waiting for reply {2} s", command, dataId, queryTimeoutSeconds), LogEventLevel.Information);

                // Cancellation is checked before the timer starts and again after the reply
                // arrives. A cancel at either point becomes an exception that the catch records.
                cancellationToken.ThrowIfCancellationRequested();

                var operation = StartTimer();
                // skip and take pass straight through for paging. For example, skip 20 and take 10
                // ask for the third page of ten entries.
                var query = new ListUserAccessLevelsQuery(command, DsToDtTypesFactory.CreateObjectType(ObjectType.Data), dataId, skip, take, queryOperationId);
                query.CurrentUserId = UserId;
                query.ClientVersion = Version.ToString();
                query.ClientProcessId = ProcessId;

                var queryResult = await SendListQuery<IListUserAccessLevelsQueryResult>(query, queryTimeoutSeconds, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                // QuerySucceeded decides from the query and its reply whether to go on, and is
                // handed result so it can fill it in when not.
                if (QuerySucceeded(query, queryResult, result))
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // Convert IListUserAccessLevelsQueryResult.UserAccessLevelList to IUserAccessListResult.UserAccessLevelList
                    result.UserAccessLevelList.Append(queryResult);
                    // The logged count is read from result after the append, so it is the number
                    // of entries the result list now holds.
                    _logWriter.WriteEvent(UserId, SessionId, queryOperationId, String.Format("{0}: {1:0} ms, {2} items", command, StopTimer(operation).TotalMilliseconds, result.UserAccessLevelList.Count), LogEventLevel.Information);
                }
            }
            catch (Exception e)
            {
                // The command name is passed so that the recorded failure is tied to the operation
                // that raised it.
                HandleException(command, e, result);
            }

            return result;
        }

        /// <summary>
        /// Reads one user's access level on a data item. It uses the same list query as
        /// GetDataOwners, limited to the given user and to a page of one entry.
        /// </summary>
        private async Task<IUserAccessResult> GetUserAccess(string command, Guid dataId, IUserReference userReference, CancellationToken cancellationToken)
        {
            UserAccessResult result = new UserAccessResult();
            var queryOperationId = Guid.NewGuid();

            try
            {
                CheckFacadeStatus(result);

                if (!result.Success)
                {
                    return result;
                }

                if (dataId == Guid.Empty)
                {
                    throw new ArgumentNullException("dataId");
                }

                var queryTimeoutSeconds = GetQueryTimeoutSeconds(command);
                // Only the start log depends on which identifier is set, checked in the order user
                // id, ATC user id, email. If none is set, no start entry is written but the query
                // is still sent. A null userReference fails here with a NullReferenceException
                // that the catch records.
                if (userReference.UserId != Guid.Empty)
                {
                    _logWriter.WriteEvent(UserId, SessionId, queryOperationId, String.Format("{0}: data {1}, user {2}, waiting for reply {3} s", command, dataId, userReference.UserId, queryTimeoutSeconds), LogEventLevel.Information);
                }
                else if (userReference.AtcUserId != Guid.Empty)
                {
                    _logWriter.WriteEvent(UserId, SessionId, queryOperationId, String.Format("{0}: data {1}, ATC user {2}, waiting for reply {3} s", command, dataId, userReference.AtcUserId, queryTimeoutSeconds), LogEventLevel.Information);
                }
                else if (!String.IsNullOrWhiteSpace(userReference.Email))
                {
                    _logWriter.WriteEvent(UserId, SessionId, queryOperationId, String.Format("{0}: data {1}, email {2}, waiting for reply {3} s", command, dataId, userReference.Email, queryTimeoutSeconds), LogEventLevel.Information);
                }

                cancellationToken.ThrowIfCancellationRequested();

                var operation = StartTimer();
                // skip 0 and take 1 request only the first matching entry.
                var query = new ListUserAccessLevelsQuery(command, DsToDtTypesFactory.CreateObjectType(ObjectType.Data), dataId, 0, 1, queryOperationId);
                query.CurrentUserId = UserId;
                query.ClientVersion = Version.ToString();
                query.ClientProcessId = ProcessId;
                // The reference is converted to the transfer type so the query carries the user to
                // look up.
                query.UserReference = DsToDtTypesFactory.CreateUserReference(userReference);

                var queryResult = await SendListQuery<IListUserAccessLevelsQueryResult>(query, queryTimeoutSeconds, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                if (QuerySucceeded(query, queryResult, result))
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // Convert IListUserAccessLevelsQueryResult.UserAccessLevelList to IUserAccessResult.UserAccessLevel
                    foreach (DataTransfer.UserAccessLevel userAccessLevel in queryResult.UserAccessLevelList)
                    {
                        // Each pass overwrites UserAccessLevel, so if several entries come back
                        // the last one is kept. If none come back, the property keeps the value
                        // the new result object started with. The reply's Users list is passed
                        // along with each entry.
                        result.UserAccessLevel = DtToDsTypesFactory.CreateUserAccessLevel(userAccessLevel, queryResult.Users);
                    }

                    _logWriter.WriteEvent(UserId, SessionId, queryOperationId, String.Format("{0}: {1:0} ms", command, StopTimer(operation).TotalMilliseconds), LogEventLevel.Information);
                }
            }
            catch (Exception e)
            {
                HandleException(command, e, result);
            }

            return result;
        }

        /// <summary>
        /// Lists the signed-in user's own access level on each data item the user can reach.
        /// </summary>
        private async Task<IUserAccessListResult> GetUsersDataAccessList(string command, CancellationToken cancellationToken)
        {
            // The list is asked for with the signed-in user's id in place of a data id; the
            // service answers with that user's own entries.
            return await GetDataOwners(command, UserId, 0, int.MaxValue, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Subscribes to version notifications for one data item. The data id and callback are
        /// stored before the query is sent, so they are already in place when notifications start.
        /// A rejected reply clears the data id and channel again below.
        /// </summary>
        private async Task<IResult> SubscribeDataEvents(string command, Guid dataId, Action<IDataVersionNotification> dataVersionEventCallback)
        {
            Result result = new Result();
            var queryOperationId = Guid.NewGuid();

            try
            {
                CheckFacadeStatus(result);

                if (!result.Success)
                {
                    return result;
                }

                if (String.IsNullOrWhiteSpace(command))
                {
                    // Like the other argument checks, this throws only to reach the catch, which
                    // turns it into a failed result.
                    throw new ArgumentNullException("command");
                }

                // Currently supported DataId is mandatory parameter
                if (dataId == Guid.Empty)
                {
                    throw new ArgumentNullException("dataId");
                }

                if (dataVersionEventCallback == null)
                {
                    throw new ArgumentNullException("dataVersionEventCallback");
                }

                _eventSubscriptionDataId = dataId;

                // Register callback to handle DataVersionNotification notifications
                _dataVersionEventCallback = dataVersionEventCallback;

                var queryTimeoutSeconds = GetQueryTimeoutSeconds(command);
                _logWriter.WriteEvent(UserId, SessionId, queryOperationId, String.Format("{0}: data {1}, waiting for reply {2} s", command, dataId, queryTimeoutSeconds), LogEventLevel.Information);

                var operation = StartTimer();

                var query = new EventSubscriptionQuery(command, "Data", queryOperationId);
                query.DataId = dataId;
                query.CurrentUserId = UserId;
                query.ClientVersion = Version.ToString();
                query.ClientProcessId = ProcessId;

                // Only the DataVersionNotification type is requested, by type name, which matches
                // the single callback this method registers.
                query.NotificationTypes.Add(typeof(DataVersionNotification).Name);

                IEventSubscriptionQueryResult queryResult = await SendQuery<IEventSubscriptionQueryResult>(query, queryTimeoutSeconds).ConfigureAwait(continueOnCapturedContext: false);
                // The channel name kept below is used by both delivery modes, and it is checked
                // again by polling and by unsubscribe.
                if (QuerySucceeded(query, queryResult, result))
                {
                    // Get event channel for the subscription which was received with query result
                    _currentDataEventChannelName = queryResult.ChannelName;

                    _logWriter.WriteEvent(UserId, SessionId, queryOperationId, String.Format("{0}: {1:0} ms", command, StopTimer(operation).TotalMilliseconds), LogEventLevel.Information);

                    // The reply chooses the delivery mode. An EventsPollingIntervalSeconds
                    // parameter means notifications are fetched on a timer, and its absence means
                    // they are pushed on the channel.
                    if (queryResult.Parameters.ContainsKey("EventsPollingIntervalSeconds"))
                    {
                        // Int32.Parse throws on a non-numeric value. The catch then records the
                        // failure, while the channel name and data id stay as already stored.
                        _eventsPollingIntervalSeconds = Int32.Parse(queryResult.Parameters["EventsPollingIntervalSeconds"]);

                        // A zero or negative interval is still stored in the field, but it starts
                        // no timer.
                        if (_eventsPollingIntervalSeconds > 0)
                        {
                            // Stop existing events polling timer if running and start new with new interval
                            if (_onPremisesEventPollingTimer != null)
                            {
                                // The old timer is stopped first so that a repeated subscribe does
                                // not leave two timers polling.
                                _onPremisesEventPollingTimer.Stop();
                            }

                            // The start delay equals the repeat interval. For example, a value of
                            // 30 gives the first poll 30 s after subscribing and one every 30 s
                            // after that.
                            _onPremisesEventPollingTimer = new AwaitableTimer(
                                    OnEventsPollingTime,  // Timer event callback method
                                    TimeSpan.FromSeconds(_eventsPollingIntervalSeconds),    // Start delay
                                    TimeSpan.FromSeconds(_eventsPollingIntervalSeconds),    // Subsequent delay
                                    OnEventsPollingException);   // Exception handler
                            _onPremisesEventPollingTimer.Start();
                            _logWriter.WriteEvent(UserId, SessionId, Guid.Empty, String.Format("On-premises events checked on each {0} seconds", _eventsPollingIntervalSeconds), LogEventLevel.Information);
                        }
                    }
                    else
                    {
                        // Map event channel name to OnDataEventChannelMessage method
                        MapEventChannelToMethod(_currentDataEventChannelName, OnDataVersionNotificationChannelMessage);
                        _logWriter.WriteEvent(UserId, SessionId, Guid.Empty, String.Format("Event channel {0} mapped to notifications events handler", _currentDataEventChannelName), LogEventLevel.Information);
                    }
                }
                else
                {
                    // Subscribing data failed, clear current _currentDataEventChannelName
                    _currentDataEventChannelName = String.Empty;

                    // Reset Data Id
                    _eventSubscriptionDataId = Guid.Empty;
                }
            }
            catch (Exception exception)
            {
                HandleException(command, exception, result);
            }

            return result;
        }

        /// <summary>
        /// Ends the subscription made by SubscribeDataEvents. An empty id, or one that differs from
        /// _eventSubscriptionDataId, returns a successful result without sending anything.
        /// </summary>
        private async Task<IResult> UnsubscribeDataEvents(string command, Guid dataId)
        {
            Result result = new Result();
            var queryOperationId = Guid.NewGuid();

            try
            {
                if (dataId == Guid.Empty)
                {
                    // This return comes before the facade status check, so an empty id reports
                    // success even when the facade itself is not ready.
                    return result;
                }

                CheckFacadeStatus(result);

                if (!result.Success)
                {
                    return result;
                }

                if (String.IsNullOrWhiteSpace(command))
                {
                    throw new ArgumentNullException("command");
                }

                // Currently supported DataId is mandatory parameter
                if (dataId == Guid.Empty)
                {
                    throw new ArgumentNullException("dataId");
                }

                if (_eventSubscriptionDataId != dataId)
                {
                    // No query is sent for a data item that is not the current subscription.
                    return result;
                }

                // In case of On-Premises events polling is not used, event channels mapping can be removed
                if (_eventsPollingIntervalSeconds == 0 && !String.IsNullOrWhiteSpace(_currentDataEventChannelName))
                {
                    // Only push mode, marked by a zero polling interval, has a channel mapping to
                    // remove. It is removed before the query is sent, so pushed notifications stop
                    // even if the unsubscribe query then fails.
                    UnmapEventChannelMapping(_currentDataEventChannelName);
                    _logWriter.WriteEvent(UserId, SessionId, Guid.Empty, String.Format("Event channel {0} unmapped from notifications events handler", _currentDataEventChannelName), LogEventLevel.Information);
                }

                var queryTimeoutSeconds = GetQueryTimeoutSeconds(command);
                _logWriter.WriteEvent(UserId, SessionId, queryOperationId, String.Format("{0}: data {1}, waiting for reply {2} s", command, dataId, queryTimeoutSeconds), LogEventLevel.Information);

                var operation = StartTimer();

                // This is the same query type as subscribe, with no notification types added. The
                // command name is what tells the two requests apart.
                var query = new EventSubscriptionQuery(command, "Data", queryOperationId);
                query.DataId = dataId;
                query.CurrentUserId = UserId;
                query.ClientVersion = Version.ToString();
                query.ClientProcessId = ProcessId;
                
                var queryResult = await SendQuery<IEventSubscriptionQueryResult>(query, queryTimeoutSeconds).ConfigureAwait(continueOnCapturedContext: false);
                // On success the polling timer is torn down. The data id and channel below are
                // then cleared whether or not the backend accepted the query, unless an exception
                // reaches the catch first.
                if (QuerySucceeded(query, queryResult, result))
                {
                    _logWriter.WriteEvent(UserId, SessionId, queryOperationId, String.Format("{0}: {1:0} ms", command, StopTimer(operation).TotalMilliseconds), LogEventLevel.Information);

                    // Stop On-Premises events polling when unsubscribing backend events if polling timer is used
                    if (_onPremisesEventPollingTimer != null)
                    {
                        // Dropping the timer and zeroing the interval returns the fields to the
                        // state that a later subscribe starts from.
                        _onPremisesEventPollingTimer.Stop();
                        _onPremisesEventPollingTimer = null;
                        _eventsPollingIntervalSeconds = 0;

                        _logWriter.WriteEvent(UserId, SessionId, Guid.Empty, "On-premises events checking stopped", LogEventLevel.Information);
                    }
                }

                // Reset Data Id
                _eventSubscriptionDataId = Guid.Empty;

                // Reset event channel
                _currentDataEventChannelName = String.Empty;
            }
            catch (Exception exception)
            {
                HandleException(command, exception, result);
            }

            return result;
        }

        /// <summary>
        /// This method is called when backend event polling interval fires. It queries backed for new events.
        /// </summary>
        private async Task OnEventsPollingTime()
        {
            // Each timer tick sends one query under this command name, which is used for both the
            // log delimiter and the timeout lookup.
            const string command = "ListNewEvents";

            var queryOperationId = Guid.NewGuid();

            try
            {
                _logWriter.WriteDelimiter(UserId, SessionId, command);

                // Both fields are cleared by unsubscribe and by a rejected subscribe. A tick that
                // runs after either of those therefore sends nothing.
                if (_eventSubscriptionDataId != Guid.Empty
                    && !String.IsNullOrWhiteSpace(_currentDataEventChannelName))
                {
                    var operation = StartTimer();

                    // The query names the channel returned by the subscribe reply, along with the
                    // subscribed data id.
                    EventsPollingQuery query = new EventsPollingQuery(command, _currentDataEventChannelName, queryOperationId);
                    query.DataId = _eventSubscriptionDataId;
                    query.CurrentUserId = UserId;
                    query.ClientVersion = Version.ToString();
                    query.ClientProcessId = ProcessId;

                    var queryTimeoutSeconds = GetQueryTimeoutSeconds(command);
                    IEventsPollingQueryResult queryResult = await SendQuery<IEventsPollingQueryResult>(query, queryTimeoutSeconds).ConfigureAwait(continueOnCapturedContext: false);
                    // This local result exists only so QuerySucceeded can report success or an
                    // error message, and it is never returned.
                    Result result = new Result();
                    if (QuerySucceeded(query, queryResult, result))
                    {
                        _logWriter.WriteEvent(UserId, SessionId, queryOperationId, String.Format("{0}: {1:0} ms", command, StopTimer(operation).TotalMilliseconds), LogEventLevel.Information);
                    }
                    else
                    {
                        _logWriter.WriteEvent(UserId, SessionId, queryOperationId, result.ErrorMessage, LogEventLevel.Error);
                    }

                    if (result.Success)
                    {
                        foreach (DataTransfer.DataSharingNotification dataSharingNotification in queryResult.Notifications)
                        {
                            // Notifications of other types in the reply are skipped. Only data
                            // version notifications reach OnDataVersionNotification, together with
                            // this query's id.
                            if (dataSharingNotification is DataTransfer.DataVersionNotification)
                            {
                                OnDataVersionNotification(query.Id, DtToDsTypesFactory.CreateDataVersionNotification(dataSharingNotification as DataTransfer.DataVersionNotification));
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors from a poll are only logged here and are not rethrown out of the tick.
                _logWriter.WriteLogException(UserId, SessionId, queryOperationId, command, exception);
            }
        }

        #endregion
    }
}
