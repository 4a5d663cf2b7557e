/*
 * Tests of data access rights: Ann owns one data item, and each test grants, denies or revokes
 * Bob's access, then checks what Bob can read, list or download and what the access lists show.
 * xUnit makes a new instance of the class for each test and disposes it afterwards. So every test
 * gets its own TestService and starts with _ann, _bob and _dataId unset, which is why each test
 * first calls AnnSharesNothingYetAsync. No test depends on state left by another.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Tekla.DataSharing.Facade;
using Xunit;

public class AccessTests : IDisposable
{
    /// <summary>
    /// Owned by this instance and released in Dispose, so each test's service ends with that test.
    /// </summary>
    private readonly TestService _service = new TestService();
    private DataSharingFacade _ann;
    private DataSharingFacade _bob;
    private Guid _dataId;

    public void Dispose()
    {
        _service.Dispose();
    }

    /// <summary>
    /// Common setup: signs in both users, so Bob's facade and CurrentUser exist too, and has Ann
    /// upload "bridge" with content "v1". Bob gets no entry, as the first check in
    /// GrantLetsTheUserRead expects.
    /// </summary>
    private async Task AnnSharesNothingYetAsync()
    {
        _ann = await _service.SignInAsync("ann@example.com");
        _bob = await _service.SignInAsync("bob@example.com");
        // Single throws unless the upload answers with exactly one data item, so a bad upload
        // fails the setup itself.
        _dataId = (await _service.UploadNewDataAsync(_ann, "bridge", "v1")).DataList.Single().Id;
    }

    /// <summary>
    /// Reduces Bob's read to its error code, so tests can compare it with Ok or NotAuthorized
    /// directly.
    /// </summary>
    private async Task<ResultErrorCode> BobReadsAsync()
    {
        return (await _bob.GetDataAsync(_dataId)).ErrorCode;
    }

    [Fact]
    public async Task GrantLetsTheUserRead()
    {
        await AnnSharesNothingYetAsync();
        // Signing in alone gives Bob no right to Ann's data.
        Assert.Equal(ResultErrorCode.NotAuthorized, await BobReadsAsync());

        // Granted by email; the check against _bob.CurrentUser.Id below shows that the email
        // resolves to the same user Bob signed in as.
        var granted = await _ann.GrantDataAccessAsync(_dataId, UserReference.CreateByEmail("bob@example.com"), AccessLevel.Viewer);

        Assert.True(granted.Success, granted.ErrorMessage);
        Assert.Equal(AccessLevel.Viewer, granted.UserAccessLevel.AccessLevel);
        Assert.Equal(_bob.CurrentUser.Id, granted.UserAccessLevel.User.Id);
        Assert.Equal(ResultErrorCode.Ok, await BobReadsAsync());
        // The arguments 0 and 10 skip nothing and take up to ten, as the paging test in DataTests
        // shows; after the grant, the one item Bob sees is Ann's.
        Assert.Equal("bridge", (await _bob.ListDataAsync(0, 10)).DataList.Single().Name);
    }

    [Fact]
    public async Task DenyStopsReadingAndDownloading()
    {
        await AnnSharesNothingYetAsync();
        // Bob first gets Editor, so the deny has to override a real access level rather than an
        // absent one.
        await _ann.GrantDataAccessAsync(_dataId, UserReference.CreateByUserId(_bob.CurrentUser.Id), AccessLevel.Editor);

        var denied = await _ann.DenyDataAccessAsync(_dataId, UserReference.CreateByUserId(_bob.CurrentUser.Id));

        // A deny leaves an entry that reads AccessDenied, whereas a revoke (RevokeRemovesTheEntry)
        // leaves NotDefined.
        Assert.Equal(AccessLevel.AccessDenied, denied.UserAccessLevel.AccessLevel);
        Assert.Equal(ResultErrorCode.NotAuthorized, await BobReadsAsync());
        // Bob's own download folder, created under the service folder before the call.
        var folder = Directory.CreateDirectory(Path.Combine(_service.Folder, "bob")).FullName;
        // A new download id and an empty progress callback; the download must be refused with the
        // same code as the read.
        var download = await _bob.DownloadDataPacketContentsAsync(Guid.NewGuid(), _dataId, folder, context => { });
        Assert.Equal(ResultErrorCode.NotAuthorized, download.ErrorCode);
    }

    [Fact]
    public async Task RevokeRemovesTheEntry()
    {
        await AnnSharesNothingYetAsync();
        await _ann.GrantDataAccessAsync(_dataId, UserReference.CreateByEmail("bob@example.com"), AccessLevel.Viewer);

        var revoked = await _ann.RevokeDataAccessAsync(_dataId, UserReference.CreateByEmail("bob@example.com"));

        Assert.True(revoked.Success, revoked.ErrorMessage);
        // After a revoke the returned entry reads NotDefined, and Bob's entry is gone from the
        // user list checked below, unlike after a deny.
        Assert.Equal(AccessLevel.NotDefined, revoked.UserAccessLevel.AccessLevel);
        Assert.Empty((await _bob.ListDataAsync(0, 10)).DataList);
        // Only Ann's entry is left; the revoke did not touch the owner.
        Assert.Equal(new[] { "ann@example.com" }, (await _ann.ListDataUsersAsync(_dataId, 0, 10)).UserAccessLevelList.Select(entry => entry.User.Email));
    }

    [Fact]
    public async Task ListDataUsersPagesTheEntries()
    {
        await AnnSharesNothingYetAsync();
        await _ann.GrantDataAccessAsync(_dataId, UserReference.CreateByEmail("bob@example.com"), AccessLevel.Viewer);
        await _ann.GrantDataAccessAsync(_dataId, UserReference.CreateByEmail("cid@example.com"), AccessLevel.Editor);

        var all = await _ann.ListDataUsersAsync(_dataId, 0, 10);
        // Entries come in the order they were added: Ann's owner entry from the upload, then Bob,
        // then cid, who never signs in here yet is still granted by email.
        Assert.Equal(new[] { AccessLevel.Owner, AccessLevel.Viewer, AccessLevel.Editor }, all.UserAccessLevelList.Select(entry => entry.AccessLevel));
        // Bob, a Viewer, may list the users as well; skipping one entry and taking one gives the
        // second entry, his own.
        var page = await _bob.ListDataUsersAsync(_dataId, 1, 1);
        Assert.Equal("bob@example.com", page.UserAccessLevelList.Single().User.Email);
    }

    [Fact]
    public async Task GetDataAccessLevelReadsOneUsersEntry()
    {
        await AnnSharesNothingYetAsync();
        await _ann.GrantDataAccessAsync(_dataId, UserReference.CreateByEmail("bob@example.com"), AccessLevel.Editor);

        var byId = await _ann.GetDataAccessLevelAsync(_dataId, UserReference.CreateByUserId(_bob.CurrentUser.Id));
        // Bob, an Editor, reads Ann's level by her email, so reading a level is not reserved for
        // the owner.
        var byEmail = await _bob.GetDataAccessLevelAsync(_dataId, UserReference.CreateByEmail("ann@example.com"));

        Assert.Equal(AccessLevel.Editor, byId.UserAccessLevel.AccessLevel);
        Assert.Equal(AccessLevel.Owner, byEmail.UserAccessLevel.AccessLevel);
        // A user id that belongs to no one gives ObjectNotExists, not NotAuthorized or an empty
        // entry.
        Assert.Equal(ResultErrorCode.ObjectNotExists, (await _ann.GetDataAccessLevelAsync(_dataId, UserReference.CreateByUserId(Guid.NewGuid()))).ErrorCode);
    }

    [Fact]
    public async Task UsersDataAccessListHasTheUsersOwnLevels()
    {
        await AnnSharesNothingYetAsync();
        // Bob uploads his own data before the grant, so he ends up with two entries: Owner on
        // tower and Viewer on bridge.
        await _service.UploadNewDataAsync(_bob, "tower", "t1");
        await _ann.GrantDataAccessAsync(_dataId, UserReference.CreateByEmail("bob@example.com"), AccessLevel.Viewer);

        var list = await _bob.GetUsersDataAccessList();

        Assert.True(list.Success, list.ErrorMessage);
        // The Viewer entry for bridge comes first although Bob's Owner entry on tower came from an
        // earlier call, so this list is not in the order the entries were added.
        Assert.Equal(new[] { AccessLevel.Viewer, AccessLevel.Owner }, list.UserAccessLevelList.Select(entry => entry.AccessLevel));
        // Every entry names Bob: the list holds the caller's own levels, one per data item.
        Assert.All(list.UserAccessLevelList, entry => Assert.Equal(_bob.CurrentUser.Id, entry.User.Id));
    }

    [Fact]
    public async Task OnlyAnOwnerChangesAccess()
    {
        await AnnSharesNothingYetAsync();
        await _ann.GrantDataAccessAsync(_dataId, UserReference.CreateByEmail("bob@example.com"), AccessLevel.Editor);

        // Bob is an Editor, yet his grant is refused; only the owner may change access.
        var refused = await _bob.GrantDataAccessAsync(_dataId, UserReference.CreateByEmail("cid@example.com"), AccessLevel.Viewer);

        Assert.Equal(ResultErrorCode.NotAuthorized, refused.ErrorCode);
        // Still two entries, Ann's and Bob's: the refused grant added none for cid.
        Assert.Equal(2, (await _ann.ListDataUsersAsync(_dataId, 0, 10)).UserAccessLevelList.Count);
    }
}
