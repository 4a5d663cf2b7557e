/*
 * Tests of data and version handling through the facade. They cover uploading new data, new
 * versions with a full or a change packet, and a full packet added to an existing version. They
 * also cover listing data by type, tag and page; reading, updating with a check against stale
 * copies, and deleting data; and selecting version ranges by id or by number. Each test signs Ann
 * in on its own TestService, which xUnit creates through a new instance of the class for each test
 * and disposes afterwards. The TestService helpers do the uploads, and the other calls go to the
 * facade directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Tekla.DataSharing.Facade;
using Xunit;

public class DataTests : IDisposable
{
    /// <summary>
    /// One service per test instance, released in Dispose.
    /// </summary>
    private readonly TestService _service = new TestService();

    public void Dispose()
    {
        _service.Dispose();
    }

    [Fact]
    public async Task UploadFullDataStoresDataVersionAndPacket()
    {
        var facade = await _service.SignInAsync("ann@example.com");
        // The content "first content" is 13 characters, the packet size checked below; the Project
        // tag must come back on the stored data.
        var result = await _service.UploadNewDataAsync(facade, "bridge", "first content", tags: new Dictionary<string, string> { { "Project", "P1" } });

        var data = result.DataList.Single();
        var version = result.DataVersionList.Single();
        Assert.Equal("bridge", data.Name);
        Assert.Equal("P1", data.Tags["Project"]);
        Assert.Equal(AccessLevel.Owner, data.AccessLevel);
        Assert.Equal(facade.CurrentUser.Id, data.CreateInfo.User.Id);
        // The first version of new data is number 1.
        Assert.Equal(1, version.DataVersionNumber);
        Assert.Equal(data.Id, version.DataId);
        // The expected name means the helper uploads the content from a file named after the data
        // with ".txt" added.
        Assert.Equal("bridge.txt", version.FullDataPacket.OriginalFileName);
        Assert.Equal("first content".Length, version.FullDataPacket.DataContentSize);
        // A first upload carries a full packet and no change packet.
        Assert.Null(version.DataChangePacket);

        var cancelled = new Data("Model") { Name = "cancelled" };
        // A token that is already cancelled must stop the upload; ThrowsAnyAsync also accepts
        // derived exceptions such as TaskCanceledException.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => facade.UploadFullDataAsync(Guid.NewGuid(), cancelled, new DataVersion(cancelled.Id, Guid.NewGuid()), false, _service.WriteFile("c.txt", "c"), cancellationToken: new CancellationToken(true)));
    }

    [Fact]
    public async Task UploadVersionWithFullPacketAddsNextVersion()
    {
        var facade = await _service.SignInAsync("ann@example.com");
        var first = (await _service.UploadNewDataAsync(facade, "bridge", "v1")).DataVersionList.Single();

        // The third argument is the id of the version before, as in the chain v1 to v4 of
        // ListDataVersionsSelectsRangesByIdAndByNumber; the new version gets number 2.
        var result = await _service.UploadVersionAsync(facade, first.DataId, first.Id, "v2");

        Assert.True(result.Success, result.ErrorMessage);
        var version = result.DataVersionList.Single();
        Assert.Equal(2, version.DataVersionNumber);
        Assert.NotNull(version.FullDataPacket);
        // Without changePacket the new version holds only a full packet.
        Assert.Null(version.DataChangePacket);
    }

    [Fact]
    public async Task UploadVersionWithChangePacketAddsNextVersion()
    {
        var facade = await _service.SignInAsync("ann@example.com");
        var first = (await _service.UploadNewDataAsync(facade, "bridge", "v1")).DataVersionList.Single();

        // changePacket: true makes version 2 carry only a change packet, the mirror of the test
        // above.
        var result = await _service.UploadVersionAsync(facade, first.DataId, first.Id, "changes", changePacket: true);

        Assert.True(result.Success, result.ErrorMessage);
        var version = result.DataVersionList.Single();
        Assert.Equal(2, version.DataVersionNumber);
        Assert.NotNull(version.DataChangePacket);
        Assert.Null(version.FullDataPacket);
    }

    [Fact]
    public async Task UploadFullPacketToVersionFillsTheExistingVersion()
    {
        var facade = await _service.SignInAsync("ann@example.com");
        var first = (await _service.UploadNewDataAsync(facade, "bridge", "v1")).DataVersionList.Single();
        var second = (await _service.UploadVersionAsync(facade, first.DataId, first.Id, "changes", changePacket: true)).DataVersionList.Single();

        // Adds a full packet to version 2 itself; no version 3 comes out of it.
        var result = await facade.UploadFullPacketToVersionAsync(Guid.NewGuid(), second.DataId, second.Id, false, _service.WriteFile("full.txt", "v2 in full"));

        Assert.True(result.Success, result.ErrorMessage);
        var stored = (await facade.GetDataVersionAsync(second.DataId, second.Id)).DataVersion;
        // The version is still number 2, now holding the full packet from full.txt alongside its
        // change packet.
        Assert.Equal(2, stored.DataVersionNumber);
        Assert.Equal("full.txt", stored.FullDataPacket.OriginalFileName);
        Assert.NotNull(stored.DataChangePacket);
    }

    [Fact]
    public async Task ListDataFiltersByTypeAndTagsAndPages()
    {
        var facade = await _service.SignInAsync("ann@example.com");
        await _service.UploadNewDataAsync(facade, "a", "a", "Model", new Dictionary<string, string> { { "Phase", "1" } });
        await _service.UploadNewDataAsync(facade, "b", "b", "Model", new Dictionary<string, string> { { "Phase", "2" } });
        await _service.UploadNewDataAsync(facade, "c", "c", "Drawing", new Dictionary<string, string> { { "Phase", "2" } });

        // With no filter the three items come in upload order.
        Assert.Equal(new[] { "a", "b", "c" }, (await facade.ListDataAsync(0, 10)).DataList.Select(d => d.Name));
        Assert.Equal(new[] { "a", "b" }, (await facade.ListDataAsync("Model", 0, 10)).DataList.Select(d => d.Name));
        // Type and tag filters together: "Phase=2" matches b and c, but c is a Drawing, so only b
        // is left.
        Assert.Equal(new[] { "b" }, (await facade.ListDataAsync("Model", "Phase=2", 0, 10)).DataList.Select(d => d.Name));
        // Paging skips one item and takes one of a, b, c, which gives b.
        Assert.Equal(new[] { "b" }, (await facade.ListDataAsync(1, 1)).DataList.Select(d => d.Name));
    }

    [Fact]
    public async Task GetDataReturnsTheStoredData()
    {
        var facade = await _service.SignInAsync("ann@example.com");
        var uploaded = (await _service.UploadNewDataAsync(facade, "bridge", "v1")).DataList.Single();

        var result = await facade.GetDataAsync(uploaded.Id);

        Assert.True(result.Success, result.ErrorMessage);
        Assert.Equal("bridge", result.Data.Name);
        Assert.Equal("Model", result.Data.DataType);
    }

    [Fact]
    public async Task UpdateDataChangesNameAndRefusesAStaleVersion()
    {
        var ann = await _service.SignInAsync("ann@example.com");
        var dataId = (await _service.UploadNewDataAsync(ann, "bridge", "v1")).DataList.Single().Id;
        // Two separate reads of the same data: stale is kept as it is while current is updated, so
        // stale still holds the state from before the update.
        var stale = (await ann.GetDataAsync(dataId)).Data;
        var current = (await ann.GetDataAsync(dataId)).Data;

        current.Name = "bridge 2";
        current.Description = "renamed";
        // Sets the Phase tag, which is checked on the stored data below.
        current.Tags["Phase"] = "2";
        var updated = await ann.UpdateDataAsync(current);

        Assert.True(updated.Success, updated.ErrorMessage);
        var stored = (await ann.GetDataAsync(dataId)).Data;
        Assert.Equal("bridge 2", stored.Name);
        Assert.Equal("renamed", stored.Description);
        Assert.Equal("2", stored.Tags["Phase"]);

        stale.Name = "bridge 3";
        // Stale reflects the data from before the first update, so the service must refuse it even
        // though it changes only the name.
        var refused = await ann.UpdateDataAsync(stale);
        Assert.False(refused.Success);
        Assert.Equal(ResultErrorCode.ConcurrentPropertyUpdate, refused.ErrorCode);
    }

    [Fact]
    public async Task DeletedDataIsNoLongerListedOrRead()
    {
        var facade = await _service.SignInAsync("ann@example.com");
        var dataId = (await _service.UploadNewDataAsync(facade, "bridge", "v1")).DataList.Single().Id;

        // The answer carries the deleted data with IsDeleted set.
        var deleted = await facade.DeleteDataAsync(dataId);

        Assert.True(deleted.Success, deleted.ErrorMessage);
        Assert.True(deleted.Data.IsDeleted);
        // Deleted data drops out of the listing, and reading it reports ObjectNotExists.
        Assert.Empty((await facade.ListDataAsync(0, 10)).DataList);
        Assert.Equal(ResultErrorCode.ObjectNotExists, (await facade.GetDataAsync(dataId)).ErrorCode);
    }

    [Fact]
    public async Task ListDataVersionsSelectsRangesByIdAndByNumber()
    {
        var facade = await _service.SignInAsync("ann@example.com");
        var v1 = (await _service.UploadNewDataAsync(facade, "bridge", "v1")).DataVersionList.Single();
        var v2 = (await _service.UploadVersionAsync(facade, v1.DataId, v1.Id, "v2")).DataVersionList.Single();
        var v3 = (await _service.UploadVersionAsync(facade, v1.DataId, v2.Id, "v3")).DataVersionList.Single();
        var v4 = (await _service.UploadVersionAsync(facade, v1.DataId, v3.Id, "v4")).DataVersionList.Single();

        // Reduces a version list to its numbers so that ranges compare as plain arrays.
        Func<IDataVersionListResult, int[]> numbers = result => result.DataVersionList.Select(v => v.DataVersionNumber).ToArray();
        Assert.Equal(new[] { 1, 2, 3, 4 }, numbers(await facade.ListDataVersionsAsync(v1.DataId)));
        // With one version id the list starts after that version: after v2 come 3 and 4.
        Assert.Equal(new[] { 3, 4 }, numbers(await facade.ListDataVersionsAsync(v1.DataId, v2.Id)));
        // Between two ids the lower bound is left out and the upper bound kept: after v1 up to v3
        // gives 2 and 3.
        Assert.Equal(new[] { 2, 3 }, numbers(await facade.ListDataVersionsAsync(v1.DataId, v1.Id, v3.Id)));
        // The same rule by number: after 3 gives 4, and after 1 up to 2 gives 2.
        Assert.Equal(new[] { 4 }, numbers(await facade.ListDataVersionsAsync(v1.DataId, 3)));
        Assert.Equal(new[] { 2 }, numbers(await facade.ListDataVersionsAsync(v1.DataId, 1, 2)));
        // An id that is not a version of the data gives ObjectNotExists, not an empty list.
        Assert.Equal(ResultErrorCode.ObjectNotExists, (await facade.ListDataVersionsAsync(v1.DataId, Guid.NewGuid())).ErrorCode);
    }

    [Fact]
    public async Task GetDataVersionReturnsThatVersion()
    {
        var facade = await _service.SignInAsync("ann@example.com");
        var v1 = (await _service.UploadNewDataAsync(facade, "bridge", "v1")).DataVersionList.Single();
        await _service.UploadVersionAsync(facade, v1.DataId, v1.Id, "v2");

        // Asks for v1 after v2 exists, so the result must not simply be the latest version.
        var result = await facade.GetDataVersionAsync(v1.DataId, v1.Id);

        Assert.True(result.Success, result.ErrorMessage);
        Assert.Equal(v1.Id, result.DataVersion.Id);
        Assert.Equal(1, result.DataVersion.DataVersionNumber);
        // The checksum matches the one from the upload, so the stored full packet of v1 is the one
        // first uploaded.
        Assert.Equal(v1.FullDataPacket.DataContentChecksum, result.DataVersion.FullDataPacket.DataContentChecksum);
    }
}
