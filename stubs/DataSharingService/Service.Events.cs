// Stand-in for the data sharing service: version event subscriptions answered by polling, and the
// test, status and start-test messages.
namespace DataSharingService
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Tekla.DataSharing.DataTransfer;

    public sealed partial class Service
    {
        private readonly Dictionary<string, Subscription> _subscriptions = new Dictionary<string, Subscription>();
        private readonly Dictionary<Guid, string> _statusByUser = new Dictionary<Guid, string>();
        private readonly Dictionary<Guid, TestAppQueryResult> _tests = new Dictionary<Guid, TestAppQueryResult>();

        /// <summary>
        /// How often subscribers are told to poll for new events.
        /// </summary>
        public int EventsPollingIntervalSeconds { get; set; } = 30;

        /// <summary>
        /// The status message each user last sent.
        /// </summary>
        public string StatusOf(string email)
        {
            lock (_sync)
            {
                string status;
                return _statusByUser.TryGetValue(GetOrCreateUser(email).Id, out status) ? status : null;
            }
        }

        private void AddEventHandlers()
        {
            _handlers["SubscribeDataVersionEvents"] = SubscribeDataVersionEvents;
            _handlers["UnsubscribeDataVersionEvents"] = UnsubscribeDataVersionEvents;
            _handlers["ListNewEvents"] = ListNewEvents;
            _handlers["SendTestMessage"] = SendTestMessage;
            _handlers["SendStatusInfo"] = SendStatusInfo;
            _handlers["StartTest"] = StartTest;
        }

        private void NotifyDataVersionEvent(Guid dataId, int eventType)
        {
            foreach (var subscription in _subscriptions.Values.Where(s => s.DataId == dataId))
            {
                subscription.Queue.Add(new DataVersionNotification(DateTime.UtcNow.Ticks, dataId, eventType, Guid.NewGuid()));
            }
        }

        private QueryResult SubscribeDataVersionEvents(User user, Query query)
        {
            var subscribe = (EventSubscriptionQuery)query;
            var error = CheckAccess(user, subscribe.DataId, Viewer);
            if (error != 0)
            {
                return Fail(new EventSubscriptionQueryResult(), error, "Data " + subscribe.DataId + " cannot be subscribed.");
            }
            var channelName = Guid.NewGuid().ToString();
            _subscriptions.Add(channelName, new Subscription { DataId = subscribe.DataId, UserId = user.Id });
            var result = new EventSubscriptionQueryResult(channelName) { DataId = subscribe.DataId };
            result.Parameters["EventsPollingIntervalSeconds"] = EventsPollingIntervalSeconds.ToString();
            return result;
        }

        private QueryResult UnsubscribeDataVersionEvents(User user, Query query)
        {
            var unsubscribe = (EventSubscriptionQuery)query;
            foreach (var channelName in _subscriptions.Where(s => s.Value.DataId == unsubscribe.DataId && s.Value.UserId == user.Id).Select(s => s.Key).ToList())
            {
                _subscriptions.Remove(channelName);
            }
            return new EventSubscriptionQueryResult { DataId = unsubscribe.DataId };
        }

        /// <summary>
        /// Hands out the notifications queued for the channel since the last poll.
        /// </summary>
        private QueryResult ListNewEvents(User user, Query query)
        {
            var poll = (EventsPollingQuery)query;
            var result = new EventsPollingQueryResult(poll.ChannelName) { DataId = poll.DataId };
            Subscription subscription;
            if (!_subscriptions.TryGetValue(poll.ChannelName, out subscription) || subscription.UserId != user.Id)
            {
                return Fail(result, 2, "Channel " + poll.ChannelName + " does not exist.");
            }
            result.Notifications.AddRange(subscription.Queue);
            subscription.Queue.Clear();
            return result;
        }

        private QueryResult SendTestMessage(User user, Query query)
        {
            var test = (TestQuery)query;
            return new TestQueryResult { ResponseMessage = "Data sharing service " + Version + " received from " + user.Email + ": " + test.TestMessage };
        }

        private QueryResult SendStatusInfo(User user, Query query)
        {
            _statusByUser[user.Id] = ((StatusInfoQuery)query).StatusMessage;
            return new StatusInfoQueryResult();
        }

        /// <summary>
        /// Starts the named test for the given duration, or reports the one already started with
        /// that id.
        /// </summary>
        private QueryResult StartTest(User user, Query query)
        {
            var start = (TestAppQuery)query;
            TestAppQueryResult test;
            if (!_tests.TryGetValue(start.TestId, out test))
            {
                var now = DateTime.UtcNow.Ticks;
                test = new TestAppQueryResult
                {
                    TestId = start.TestId,
                    TestName = start.TestName,
                    TestDescription = start.TestName + " started by " + user.Email,
                    StartTimeUtcTicks = now,
                    StopTimeUtcTicks = now + start.TestDurationTicks
                };
                _tests.Add(start.TestId, test);
            }
            var remaining = Math.Max(0, test.StopTimeUtcTicks - DateTime.UtcNow.Ticks);
            test.TestTimeRemainingTicks = remaining;
            test.IsRunning = remaining > 0;
            return test;
        }

        private sealed class Subscription
        {
            public Guid DataId { get; set; }

            public Guid UserId { get; set; }

            public List<DataVersionNotification> Queue { get; } = new List<DataVersionNotification>();
        }
    }
}
