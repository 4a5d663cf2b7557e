/*
 * Tests downloads of one data item's packets through the facade against a service hosted
 * in-process. Every test first uploads three versions: a full packet for version 1, then change
 * packets for versions 2 and 3, each with its own content baseline. The test then downloads into a
 * fresh folder and checks what the facade handed to the callback. The callback is _contexts.Add,
 * so _contexts holds one context per packet in callback order. UploadThreeVersionsAsync sets
 * _facade and _v1 to _v3, so it must run before anything reads them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Tekla.DataSharing.Facade;
using Xunit;

public class DownloadTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so each test gets its own service and
    /// storage folder, and Dispose removes them afterwards.
    /// </summary>
    private readonly TestService _service = new TestService();
    /// <summary>
    /// Tests clear this list between downloads so that each assertion sees only the packets of the
    /// last download.
    /// </summary>
    private readonly List<IDownloadContext> _contexts = new List<IDownloadContext>();
    private DataSharingFacade _facade;
    private IDataVersion _v1;
    private IDataVersion _v2;
    private IDataVersion _v3;

    public void Dispose()
    {
        _service.Dispose();
    }

    /// <summary>
    /// Version 1 with a full packet, versions 2 and 3 with change packets, each with its own
    /// content baseline.
    /// </summary>
    private async Task UploadThreeVersionsAsync()
    {
        _facade = await _service.SignInAsync("ann@example.com");
        _v1 = (await _service.UploadNewDataAsync(_facade, "bridge", "full 1", contentBaselines: Baseline("b1"))).DataVersionList.Single();
        // Each upload names the version before it as its predecessor: v2 follows v1 and v3 follows
        // v2. The true argument selects a change packet, so only v1 has a full packet.
        _v2 = (await _service.UploadVersionAsync(_facade, _v1.DataId, _v1.Id, "change 2", true, Baseline("b2"))).DataVersionList.Single();
        _v3 = (await _service.UploadVersionAsync(_facade, _v1.DataId, _v2.Id, "change 3", true, Baseline("b3"))).DataVersionList.Single();
    }

    private static Dictionary<string, string> Baseline(string value)
    {
        return new Dictionary<string, string> { { "content", value } };
    }

    private string NewFolder()
    {
        // A GUID subfolder keeps each download's files apart. It sits under the service folder, so
        // TestService.Dispose deletes it with everything else.
        var folder = Path.Combine(_service.Folder, "downloads", Guid.NewGuid().ToString());
        Directory.CreateDirectory(folder);
        return folder;
    }

    private int[] DownloadedVersionNumbers()
    {
        // Gives version numbers in callback order; a download of all three versions yields {1, 2,
        // 3}.
        return _contexts.Select(context => context.DataVersion.DataVersionNumber).ToArray();
    }

    [Fact]
    public async Task DownloadDataPacketsOfTheLatestVersion()
    {
        await UploadThreeVersionsAsync();
        var folder = NewFolder();
        var progress = new RecordingProgress();

        // With no target version, the download runs to the latest version: v1's full packet, then
        // the change packets of v2 and v3.
        var result = await _facade.DownloadDataPacketContentsAsync(Guid.NewGuid(), _v1.DataId, folder, _contexts.Add, progress, default, "user object");

        Assert.True(result.Success, result.ErrorMessage);
        Assert.Equal(new[] { 1, 2, 3 }, DownloadedVersionNumbers());
        Assert.IsAssignableFrom<IFullDataPacket>(_contexts[0].DataPacket);
        Assert.IsAssignableFrom<IDataChangePacket>(_contexts[2].DataPacket);
        Assert.Equal(new[] { 1, 2, 3 }, _contexts.Select(context => context.PacketNumber));
        Assert.All(_contexts, context => Assert.Equal(3, context.PacketCount));
        Assert.All(_contexts, context => Assert.Equal("user object", context.UserObject));
        Assert.Equal("bridge", _contexts[0].Data.Name);
        // The full packet is written under its uploaded name, bridge.txt. Both change packets were
        // uploaded as version.txt, so the folder holds the content of the later one.
        Assert.Equal(Encoding.UTF8.GetBytes("full 1"), File.ReadAllBytes(Path.Combine(folder, "bridge.txt")));
        Assert.Equal("change 3", File.ReadAllText(Path.Combine(folder, "version.txt")));
        Assert.Equal(3, result.DataPacketList.Count);
        // Transferred bytes equal the sum of the three packets' content sizes.
        Assert.Equal(_contexts.Sum(c => c.DataPacket.DataContentSize), result.TransferStatistics.TransferedBytes);
        Assert.Equal(100, progress.Reports.Last().ProgressPercentage);
    }

    [Fact]
    public async Task DownloadDataPacketsUpToATargetVersion()
    {
        await UploadThreeVersionsAsync();

        // A target version id stops the download at that version, so the result is {1, 2}. A
        // target version number of 1 yields only the full packet.
        Assert.True((await _facade.DownloadDataPacketContentsAsync(Guid.NewGuid(), _v1.DataId, _v2.Id, NewFolder(), _contexts.Add)).Success);
        Assert.Equal(new[] { 1, 2 }, DownloadedVersionNumbers());

        _contexts.Clear();
        Assert.True((await _facade.DownloadDataPacketContentsAsync(Guid.NewGuid(), _v1.DataId, 1, NewFolder(), _contexts.Add)).Success);
        Assert.Equal(new[] { 1 }, DownloadedVersionNumbers());
    }

    [Fact]
    public async Task DownloadChangePacketsBetweenAndFromBaselines()
    {
        await UploadThreeVersionsAsync();

        // The start version is excluded: v1 to v2 yields only v2's packet, and numbers 1 to 3
        // yield 2 and 3.
        await _facade.DownloadChangePacketContentsAsync(Guid.NewGuid(), _v1.DataId, _v1.Id, _v2.Id, NewFolder(), _contexts.Add);
        Assert.Equal(new[] { 2 }, DownloadedVersionNumbers());

        _contexts.Clear();
        await _facade.DownloadChangePacketContentsAsync(Guid.NewGuid(), _v1.DataId, 1, 3, NewFolder(), _contexts.Add);
        Assert.Equal(new[] { 2, 3 }, DownloadedVersionNumbers());

        _contexts.Clear();
        // With only a start version, the download runs to the latest version, so starting from v2
        // yields just 3.
        await _facade.DownloadChangePacketContentsAsync(Guid.NewGuid(), _v1.DataId, _v2.Id, NewFolder(), _contexts.Add);
        Assert.Equal(new[] { 3 }, DownloadedVersionNumbers());

        _contexts.Clear();
        var folder = NewFolder();
        var result = await _facade.DownloadChangePacketContentsAsync(Guid.NewGuid(), _v1.DataId, 1, folder, _contexts.Add);
        Assert.Equal(new[] { 2, 3 }, DownloadedVersionNumbers());
        // Change downloads never include the full packet, even when they start from version 1.
        Assert.All(_contexts, context => Assert.IsAssignableFrom<IDataChangePacket>(context.DataPacket));
        Assert.Equal("change 3", File.ReadAllText(Path.Combine(folder, "version.txt")));
        Assert.True(result.Success, result.ErrorMessage);
    }

    [Fact]
    public async Task DataPacketsStartFromTheNewestFullPacket()
    {
        await UploadThreeVersionsAsync();
        // Adds a full packet to v2 after the fact. Data downloads then start at v2 and serve it
        // from that packet (original name full2.txt). Packet numbering restarts at 1 for v2.
        Assert.True((await _facade.UploadFullPacketToVersionAsync(Guid.NewGuid(), _v2.DataId, _v2.Id, false, _service.WriteFile("full2.txt", "full 2"))).Success);

        await _facade.DownloadDataPacketContentsAsync(Guid.NewGuid(), _v1.DataId, NewFolder(), _contexts.Add);

        Assert.Equal(new[] { 2, 3 }, DownloadedVersionNumbers());
        Assert.Equal("full2.txt", _contexts[0].DataPacket.OriginalFileName);
        Assert.Equal(new[] { 1, 2 }, _contexts.Select(context => context.PacketNumber));
    }

    [Fact]
    public async Task EachPacketCarriesTheBaselinesOfItsVersionAndThePreviousOne()
    {
        await UploadThreeVersionsAsync();

        var result = await _facade.DownloadDataPacketContentsAsync(Guid.NewGuid(), _v1.DataId, NewFolder(), _contexts.Add);

        // The first packet has no old baselines. Each later packet's old baselines are the
        // previous version's new ones, so packet 2 goes from b1 to b2.
        Assert.Empty(_contexts[0].OldContentBaselines);
        Assert.Equal("b1", _contexts[0].NewContentBaselines["content"]);
        Assert.Equal("b1", _contexts[1].OldContentBaselines["content"]);
        Assert.Equal("b2", _contexts[1].NewContentBaselines["content"]);
        // The result also maps each version id to its new baselines, so v3 maps to b3.
        Assert.Equal("b3", result.NewContentBaselinesByDataVersionId[_v3.Id]["content"]);

        _contexts.Clear();
        await _facade.DownloadChangePacketContentsAsync(Guid.NewGuid(), _v1.DataId, 2, NewFolder(), _contexts.Add);
        Assert.Equal("b2", _contexts.Single().OldContentBaselines["content"]);

        // A fourth version, uploaded with a SortedDictionary as its baselines. The download from
        // version 3 then yields only v4's packet, carrying b4.
        await _service.UploadVersionAsync(_facade, _v1.DataId, _v3.Id, "change 4", true, new SortedDictionary<string, string> { { "content", "b4" } });
        _contexts.Clear();
        await _facade.DownloadChangePacketContentsAsync(Guid.NewGuid(), _v1.DataId, 3, NewFolder(), _contexts.Add);
        Assert.Equal("b4", _contexts.Single().NewContentBaselines["content"]);
    }

    [Fact]
    public async Task MissingBlobAndUnknownDataFailTheDownload()
    {
        await UploadThreeVersionsAsync();
        // The path shows blobs stored as storage/<dataId>/<contentId>.blob. This deletes the blob
        // of v3's change packet.
        foreach (var blob in Directory.GetFiles(Path.Combine(_service.Folder, "storage", _v1.DataId.ToString()), _v3.DataChangePacket.DataContentId + ".blob"))
        {
            File.Delete(blob);
        }

        // The whole download fails with ObjectNotExists. The callback is not called even for v1
        // and v2, whose blobs still exist.
        var missingBlob = await _facade.DownloadDataPacketContentsAsync(Guid.NewGuid(), _v1.DataId, NewFolder(), _contexts.Add);
        Assert.False(missingBlob.Success);
        Assert.Equal(ResultErrorCode.ObjectNotExists, missingBlob.ErrorCode);
        Assert.Empty(_contexts);

        // An unknown data id reports the same error code.
        var unknownData = await _facade.DownloadDataPacketContentsAsync(Guid.NewGuid(), Guid.NewGuid(), NewFolder(), _contexts.Add);
        Assert.Equal(ResultErrorCode.ObjectNotExists, unknownData.ErrorCode);
    }

    /// <summary>
    /// Keeps every progress report so the test can check that the last one is 100 percent.
    /// </summary>
    private sealed class RecordingProgress : IProgress<TransferProgressInfo>
    {
        public List<TransferProgressInfo> Reports { get; } = new List<TransferProgressInfo>();

        public void Report(TransferProgressInfo value)
        {
            Reports.Add(value);
        }
    }
}
