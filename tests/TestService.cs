using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using DataSharingService;
using Tekla.DataSharing.Facade;
using Xunit;

/// <summary>
/// The stand-in service hosted in-process on a free loopback port, with its own storage folder.
/// </summary>
public sealed class TestService : IDisposable
{
    public TestService()
    {
        Folder = Path.Combine(Path.GetTempPath(), "datasharing-tests-" + Guid.NewGuid());
        Service = Service.StartOnFreePort(Path.Combine(Folder, "storage"));
    }

    public Service Service { get; private set; }

    public string Folder { get; private set; }

    public async Task<DataSharingFacade> SignInAsync(string email)
    {
        var facade = new DataSharingFacade(Service.Address, email);
        var result = await facade.BeginUserSessionAsync("Tests", "1.0", null, null);
        Assert.True(result.Success, result.ErrorMessage);
        return facade;
    }

    public string WriteFile(string name, string content)
    {
        var path = Path.Combine(Folder, Guid.NewGuid().ToString(), name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, content, new UTF8Encoding(false));
        return path;
    }

    /// <summary>
    /// Uploads a file as a new data item with its first version and full packet.
    /// </summary>
    public async Task<IUploadResult> UploadNewDataAsync(DataSharingFacade facade, string name, string content, string dataType = "Model", IDictionary<string, string> tags = null, IDictionary<string, string> contentBaselines = null)
    {
        var data = new Data(dataType) { Name = name };
        foreach (var tag in tags ?? new Dictionary<string, string>())
        {
            data.Tags[tag.Key] = tag.Value;
        }
        var result = await facade.UploadFullDataAsync(Guid.NewGuid(), data, new DataVersion(data.Id, Guid.NewGuid()), false, WriteFile(name + ".txt", content), contentBaselines);
        Assert.True(result.Success, result.ErrorMessage);
        return result;
    }

    /// <summary>
    /// Uploads a file as the next version of a data item, with a full or a change packet.
    /// </summary>
    public async Task<IUploadResult> UploadVersionAsync(DataSharingFacade facade, Guid dataId, Guid previousDataVersionId, string content, bool changePacket = false, IDictionary<string, string> contentBaselines = null)
    {
        var dataVersion = new DataVersion(dataId, Guid.NewGuid());
        var path = WriteFile("version.txt", content);
        return changePacket
            ? await facade.UploadDataVersionWithChangePacketAsync(Guid.NewGuid(), dataVersion, previousDataVersionId, false, path, contentBaselines)
            : await facade.UploadDataVersionWithFullPacketAsync(Guid.NewGuid(), dataVersion, previousDataVersionId, false, path, contentBaselines);
    }

    public void Dispose()
    {
        Service.Dispose();
        Directory.Delete(Folder, true);
    }
}
