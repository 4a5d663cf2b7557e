using System;
using System.Threading.Tasks;
using Tekla.DataSharing.Facade;
using Xunit;

public class TagRulesTests
{
    // Nothing listens on this address: a query that got sent would fail with a connection error.
    private const string NoService = "http://127.0.0.1:9/";

    [Fact]
    public async Task UpdateDataRefusesReservedTagKeyBeforeSending()
    {
        using (var facade = new DataSharingFacade(NoService, "user@example.com"))
        {
            var data = new Data("Model") { Name = "model" };
            data.Tags["Name"] = "value";

            var exception = await Assert.ThrowsAsync<ArgumentException>(() => facade.UpdateDataAsync(data));
            Assert.Contains("Name", exception.Message);
        }
    }
}
