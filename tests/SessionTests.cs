/*
 * Tests the facade's lifecycle: the identity it has from construction, beginning and ending user
 * sessions, disposal, and a service that cannot be reached. Each test uses its own in-process
 * service, which Dispose shuts down.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Tekla.DataSharing.Facade;
using Xunit;

public class SessionTests : IDisposable
{
    private readonly TestService _service = new TestService();

    public void Dispose()
    {
        _service.Dispose();
    }

    [Fact]
    public async Task StartGivesFacadeIdentityAndLogsToTheCallback()
    {
        var facade = new DataSharingFacade(_service.Service.Address, "ann@example.com");
        var log = new List<ILogNotification>();
        facade.WriteLogCallback = notification => log.Add(notification);

        // Before any session, the facade already has a domain id, its assembly's version, a
        // non-empty process id and a default query timeout of -1.
        Assert.False(string.IsNullOrEmpty(facade.DomainIdentifier));
        Assert.Equal(typeof(DataSharingFacade).Assembly.GetName().Version, facade.DomainFacadeVersion);
        Assert.NotEqual(Guid.Empty, facade.ProcessId);
        Assert.Equal(-1, facade.DefaultQueryTimeoutSeconds);

        await facade.BeginUserSessionAsync("Tests", "1.0", null, null);
        // Beginning a session logs a Delimiter entry named after the operation, plus a started
        // message tagged with this facade's process id.
        Assert.Contains(log, n => n.EventType == LogEventType.Delimiter && n.Message == "BeginUserSession");
        Assert.Contains(log, n => n.Message.Contains("User session started") && n.ProcessId == facade.ProcessId);

        facade.Dispose();
        // After Dispose, calls throw ObjectDisposedException.
        await Assert.ThrowsAsync<ObjectDisposedException>(() => facade.BeginUserSessionAsync("Tests", "1.0", null, null));
    }

    [Fact]
    public async Task UserSessionBeginsAndEnds()
    {
        var facade = new DataSharingFacade(_service.Service.Address, "ann@example.com");
        var result = await facade.BeginUserSessionAsync("Tests", "1.0", null, null);

        Assert.True(result.Success);
        Assert.Equal("ann@example.com", result.User.Email);
        Assert.Same(result.User, facade.CurrentUser);
        Assert.False(string.IsNullOrEmpty(facade.SessionId));

        var other = await _service.SignInAsync("bob@example.com");
        // Two sign-ins get different user ids and session ids.
        Assert.NotEqual(facade.CurrentUser.Id, other.CurrentUser.Id);
        Assert.NotEqual(facade.SessionId, other.SessionId);

        Assert.True((await facade.EndUserSessionAsync()).Success);
        Assert.Null(facade.CurrentUser);
        // Ending the session clears CurrentUser and sets SessionId to an empty string, not null.
        Assert.Equal(string.Empty, facade.SessionId);

        // The second facade closes with CloseUserSession and then clears its user with
        // ResetCurrentUser.
        Assert.True((await other.CloseUserSession()).Success);
        other.ResetCurrentUser();
        Assert.Null(other.CurrentUser);
    }

    [Fact]
    public async Task NoServiceFailsWithServiceUnavailable()
    {
        var facade = new DataSharingFacade("http://127.0.0.1:9/", "ann@example.com");

        // When the service cannot be reached, the call throws a DataSharingFacadeException with
        // UserSessionServiceUnavailable rather than returning a failed result.
        var exception = await Assert.ThrowsAsync<DataSharingFacadeException>(() => facade.BeginUserSessionAsync("Tests", "1.0", null, null));
        Assert.Equal(DataSharingErrorCode.UserSessionServiceUnavailable, exception.ErrorCode);
    }
}
