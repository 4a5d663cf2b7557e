/*
 * Tests the rules enforced on uploads: reserved tag keys, the previous-version check, no replacing
 * of existing packets, unknown ids, ids that belong to another user's data, and data locks. Each
 * test signs in through TestService, uploads with its helpers, and checks the ErrorCode of the
 * refused result. Reserved tag keys are the exception: they throw ArgumentException. The lock test
 * pauses one upload in BlockingProgress so that a second upload arrives while the first is still
 * running.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Tekla.DataSharing.Facade;
using Xunit;

public class UploadRulesTests : IDisposable
{
    private readonly TestService _service = new TestService();

    public void Dispose()
    {
        _service.Dispose();
    }

    [Fact]
    public async Task ReservedTagKeysAreRefusedOnDataAndVersion()
    {
        var facade = await _service.SignInAsync("ann@example.com");
        var path = _service.WriteFile("a.txt", "content");

        var data = new Data("Model") { Name = "bridge" };
        // DataType is refused as a tag key on data.
        data.Tags["DataType"] = "x";
        await Assert.ThrowsAsync<ArgumentException>(() => facade.UploadFullDataAsync(Guid.NewGuid(), data, new DataVersion(data.Id, Guid.NewGuid()), false, path));

        var plain = new Data("Model") { Name = "bridge" };
        var version = new DataVersion(plain.Id, Guid.NewGuid());
        // Description is refused as a tag key on a version.
        version.Tags["Description"] = "x";
        await Assert.ThrowsAsync<ArgumentException>(() => facade.UploadFullDataAsync(Guid.NewGuid(), plain, version, false, path));
        version.Tags.Remove("Description");
        // Name is accepted as a tag key on a version.
        version.Tags["Name"] = "allowed on a version";
        // The same data and version ids now upload successfully, so the refused calls left nothing
        // that blocks them.
        Assert.True((await facade.UploadFullDataAsync(Guid.NewGuid(), plain, version, false, path)).Success);
    }

    [Fact]
    public async Task NewVersionMustFollowTheLatestVersion()
    {
        var facade = await _service.SignInAsync("ann@example.com");
        var v1 = (await _service.UploadNewDataAsync(facade, "bridge", "v1")).DataVersionList.Single();
        await _service.UploadVersionAsync(facade, v1.DataId, v1.Id, "v2");

        // The new version names v1 as its predecessor while v2 is the latest. It is refused with
        // PreviousVersionCheckFailed, and the version count stays at two.
        var result = await _service.UploadVersionAsync(facade, v1.DataId, v1.Id, "v3 on v1", changePacket: true);

        Assert.False(result.Success);
        Assert.Equal(ResultErrorCode.PreviousVersionCheckFailed, result.ErrorCode);
        Assert.Equal(2, (await facade.ListDataVersionsAsync(v1.DataId)).DataVersionList.Count);
    }

    [Fact]
    public async Task ExistingPacketsAreNotReplaced()
    {
        var facade = await _service.SignInAsync("ann@example.com");
        var v1 = (await _service.UploadNewDataAsync(facade, "bridge", "v1")).DataVersionList.Single();
        var v2 = (await _service.UploadVersionAsync(facade, v1.DataId, v1.Id, "changes", changePacket: true)).DataVersionList.Single();

        // v1 already has a full packet, so a second one is refused.
        var full = await facade.UploadFullPacketToVersionAsync(Guid.NewGuid(), v1.DataId, v1.Id, false, _service.WriteFile("a.txt", "again"));
        Assert.Equal(ResultErrorCode.FullDataPacketAlreadyExists, full.ErrorCode);

        // Re-sending v2's id with a change packet is refused, because v2 already has one.
        var change = await facade.UploadDataVersionWithChangePacketAsync(Guid.NewGuid(), new DataVersion(v2.DataId, v2.Id), v1.Id, false, _service.WriteFile("b.txt", "again"));
        Assert.Equal(ResultErrorCode.DataChangePacketAlreadyExists, change.ErrorCode);
    }

    [Fact]
    public async Task UnknownDataAndVersionAreReported()
    {
        var facade = await _service.SignInAsync("ann@example.com");
        var v1 = (await _service.UploadNewDataAsync(facade, "bridge", "v1")).DataVersionList.Single();

        // An unknown data id, an unknown version of known data, and a packet aimed at an unknown
        // version all report ObjectNotExists.
        Assert.Equal(ResultErrorCode.ObjectNotExists, (await facade.GetDataAsync(Guid.NewGuid())).ErrorCode);
        Assert.Equal(ResultErrorCode.ObjectNotExists, (await facade.GetDataVersionAsync(v1.DataId, Guid.NewGuid())).ErrorCode);
        var toUnknownVersion = await facade.UploadFullPacketToVersionAsync(Guid.NewGuid(), v1.DataId, Guid.NewGuid(), false, _service.WriteFile("a.txt", "x"));
        Assert.Equal(ResultErrorCode.ObjectNotExists, toUnknownVersion.ErrorCode);
    }

    [Fact]
    public async Task IdsOfAnotherUsersDataAreReserved()
    {
        var ann = await _service.SignInAsync("ann@example.com");
        var bob = await _service.SignInAsync("bob@example.com");
        var annsVersion = (await _service.UploadNewDataAsync(ann, "bridge", "v1")).DataVersionList.Single();
        var path = _service.WriteFile("b.txt", "bob's");

        var sameData = new Data("Model", annsVersion.DataId) { Name = "bob's" };
        // Another user's data id is reserved, even for a new upload.
        var dataTaken = await bob.UploadFullDataAsync(Guid.NewGuid(), sameData, new DataVersion(sameData.Id, Guid.NewGuid()), false, path);
        Assert.Equal(ResultErrorCode.DataIdIsReserved, dataTaken.ErrorCode);

        var ownData = new Data("Model") { Name = "bob's" };
        // The data is new, but the version id belongs to another user's version, so it is refused.
        var versionTaken = await bob.UploadFullDataAsync(Guid.NewGuid(), ownData, new DataVersion(ownData.Id, annsVersion.Id), false, path);
        Assert.Equal(ResultErrorCode.DataVersionIdIsReserved, versionTaken.ErrorCode);
    }

    [Fact]
    public async Task LockedDataRefusesAnotherUpload()
    {
        var facade = await _service.SignInAsync("ann@example.com");
        var v1 = (await _service.UploadNewDataAsync(facade, "bridge", "v1")).DataVersionList.Single();
        var progress = new BlockingProgress();

        // This upload passes true where the helpers pass false. It is held inside its first
        // progress report and not awaited yet.
        var locking = facade.UploadDataVersionWithFullPacketAsync(Guid.NewGuid(), new DataVersion(v1.DataId, Guid.NewGuid()), v1.Id, true, _service.WriteFile("a.txt", "v2"), progress: progress);
        // Waiting until the first report arrives ensures the first upload is under way before the
        // second starts.
        Assert.True(progress.Reached.Wait(TimeSpan.FromSeconds(30)));

        var refused = await _service.UploadVersionAsync(facade, v1.DataId, v1.Id, "v2 too");
        // The second upload comes from the same facade but is still refused while the first is
        // held.
        Assert.Equal(ResultErrorCode.DataIsLockedByAnotherProcess, refused.ErrorCode);

        progress.Release.Set();
        var v2 = (await locking).DataVersionList.Single();
        // Once released, the first upload completes, and a version on top of it succeeds, so the
        // lock no longer applies.
        Assert.True((await _service.UploadVersionAsync(facade, v1.DataId, v2.Id, "v3")).Success);
    }

    /// <summary>
    /// Holds the upload in its first progress report until released.
    /// </summary>
    private sealed class BlockingProgress : IProgress<TransferProgressInfo>
    {
        public ManualResetEventSlim Reached { get; } = new ManualResetEventSlim();

        public ManualResetEventSlim Release { get; } = new ManualResetEventSlim();

        /// <summary>
        /// Reached signals the test. The upload then blocks until Release is set, or for at most 30
        /// seconds, so a failed test cannot hold it forever.
        /// </summary>
        public void Report(TransferProgressInfo value)
        {
            Reached.Set();
            Release.Wait(TimeSpan.FromSeconds(30));
        }
    }
}
