/*
 * Tests event subscriptions, test messages, status info and test runs against a service hosted
 * in-process. Version notifications from the subscription callback go into a BlockingCollection.
 * NextNotification waits up to the given seconds and returns null on timeout, so a null after a
 * short wait shows that no further event came. The constructor sets the polling interval to one
 * second, so an event should land well inside the 10-second waits.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Tekla.DataSharing.Facade;
using Xunit;

public class EventAndTestMessageTests : IDisposable
{
    private readonly TestService _service = new TestService();
    private readonly BlockingCollection<IDataVersionNotification> _notifications = new BlockingCollection<IDataVersionNotification>();

    public EventAndTestMessageTests()
    {
        _service.Service.EventsPollingIntervalSeconds = 1;
    }

    public void Dispose()
    {
        _service.Dispose();
    }

    private IDataVersionNotification NextNotification(int seconds)
    {
        IDataVersionNotification notification;
        // Null rather than an exception on timeout, so tests can assert silence with Assert.Null.
        return _notifications.TryTake(out notification, TimeSpan.FromSeconds(seconds)) ? notification : null;
    }

    [Fact]
    public async Task VersionEventsReachTheSubscriberUntilUnsubscribed()
    {
        var ann = await _service.SignInAsync("ann@example.com");
        var bob = await _service.SignInAsync("bob@example.com");
        var v1 = (await _service.UploadNewDataAsync(ann, "bridge", "v1")).DataVersionList.Single();
        // Editor access lets the second user upload to the first user's data. The subscriber then
        // sees versions it did not upload itself.
        await ann.GrantDataAccessAsync(v1.DataId, UserReference.CreateByEmail("bob@example.com"), AccessLevel.Editor);

        Assert.True((await ann.SubscribeDataVersionEventsAsync(v1.DataId, _notifications.Add)).Success);
        // A new version with a change packet raises DataVersionAdded for the data id.
        var v2 = (await _service.UploadVersionAsync(bob, v1.DataId, v1.Id, "changes", changePacket: true)).DataVersionList.Single();

        var added = NextNotification(10);
        Assert.Equal(v1.DataId, added.DataId);
        Assert.Equal(DataVersionEventType.DataVersionAdded, added.EventType);

        // Adding a full packet to an existing version raises FullDataPacketAdded. The 3-second
        // silence that follows shows there was no second event.
        await bob.UploadFullPacketToVersionAsync(Guid.NewGuid(), v1.DataId, v2.Id, false, _service.WriteFile("full.txt", "v2"));
        Assert.Equal(DataVersionEventType.FullDataPacketAdded, NextNotification(10).EventType);
        Assert.Null(NextNotification(3));

        Assert.True((await ann.UnsubscribeDataVersionEventsAsync(v1.DataId)).Success);
        await _service.UploadVersionAsync(bob, v1.DataId, v2.Id, "v3");
        // After unsubscribing, a further version produces no notification.
        Assert.Null(NextNotification(3));
    }

    [Fact]
    public async Task OneSubscriptionAtATime()
    {
        var ann = await _service.SignInAsync("ann@example.com");
        var log = new List<ILogNotification>();
        // The list is locked both here and where it is read, so the callback and the test never
        // touch it at once.
        ann.WriteLogCallback = notification => { lock (log) log.Add(notification); };
        var first = (await _service.UploadNewDataAsync(ann, "first", "1")).DataVersionList.Single();
        var second = (await _service.UploadNewDataAsync(ann, "second", "2")).DataVersionList.Single();

        await ann.SubscribeDataVersionEventsAsync(first.DataId, _notifications.Add);
        // Subscribing twice to the same data logs the subscription only once.
        await ann.SubscribeDataVersionEventsAsync(first.DataId, _notifications.Add);
        lock (log)
        {
            Assert.Single(log, n => n.Message.StartsWith("SubscribeDataVersionEvents: data"));
        }

        // Subscribing to the second data replaces the first subscription. The version on the first
        // data brings no notification; the second's does.
        await ann.SubscribeDataVersionEventsAsync(second.DataId, _notifications.Add);
        await _service.UploadVersionAsync(ann, first.DataId, first.Id, "ignored");
        await _service.UploadVersionAsync(ann, second.DataId, second.Id, "seen");

        Assert.Equal(second.DataId, NextNotification(10).DataId);
        Assert.Null(NextNotification(3));
    }

    [Fact]
    public async Task TestMessageIsAnsweredFromTheMessageAndTheService()
    {
        var ann = await _service.SignInAsync("ann@example.com");

        var result = await ann.SendTestMessageAsync("ping");

        Assert.True(result.Success, result.ErrorMessage);
        Assert.Contains("ping", result.ResponseMessage);
        // The response echoes the message and includes the service's version.
        Assert.Contains(DataSharingService.Service.Version, result.ResponseMessage);
        // A whitespace-only message throws ArgumentNullException instead of returning a failed
        // result.
        await Assert.ThrowsAsync<ArgumentNullException>(() => ann.SendTestMessageAsync(" "));
    }

    [Fact]
    public async Task StatusInfoIsKeptByTheService()
    {
        var ann = await _service.SignInAsync("ann@example.com");

        var result = await ann.SendStatusInfoAsync("idle");

        Assert.True(result.Success, result.ErrorMessage);
        // The service keeps the latest status per user email.
        Assert.Equal("idle", _service.Service.StatusOf("ann@example.com"));
    }

    [Fact]
    public async Task StartTestRunsTheNamedTestForItsDuration()
    {
        var ann = await _service.SignInAsync("ann@example.com");
        var testId = Guid.NewGuid();

        var result = await ann.StartTestAsync(testId, "load", TimeSpan.FromMinutes(5), TimeSpan.Zero);

        Assert.True(result.Success, result.ErrorMessage);
        Assert.Equal(testId, result.TestId);
        Assert.Equal("load", result.TestName);
        Assert.True(result.IsRunning);
        // Stop minus start equals the requested five minutes exactly. The remaining time gets a
        // minute of slack for the time the call took.
        Assert.Equal(TimeSpan.FromMinutes(5), result.StopTimeUtc - result.StartTimeUtc);
        Assert.InRange(result.TestTimeRemaining, TimeSpan.FromMinutes(4), TimeSpan.FromMinutes(5));
        Assert.Equal(DateTimeKind.Utc, result.StartTimeUtc.Kind);
    }
}
