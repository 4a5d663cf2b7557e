using System;
using System.IO;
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

    public void Dispose()
    {
        Service.Dispose();
        Directory.Delete(Folder, true);
    }
}
