// Uses the facade against a running data sharing service.
// Arguments: the service address, the access token and, optionally, a file to upload as new data
// and the folder to download its latest data packet into.
using System;
using System.IO;
using System.Threading.Tasks;
using Tekla.DataSharing.Facade;

public static class Program
{
    /// <summary>
    /// Returns 2 when fewer than two arguments are given and 1 when the session cannot begin;
    /// otherwise it returns 0, because upload and download failures are only printed.
    /// </summary>
    public static async Task<int> Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: Example <service address> <access token>");
            return 2;
        }

        // The using block disposes the facade on every exit from it, including the return of 1
        // below.
        using (var facade = new DataSharingFacade(args[0], args[1]))
        {
            var session = await facade.BeginUserSessionAsync("Example", "1.0", null, null);
            if (!session.Success)
            {
                Console.Error.WriteLine("BeginUserSession failed: " + session.ErrorMessage);
                return 1;
            }
            Console.WriteLine("User: " + session.User.Email + " (" + session.User.Id + ")");
            Console.WriteLine("Session: " + facade.SessionId);

            // With only the address and token, the program just begins and ends a session; a third
            // argument adds an upload of that file and a download of its data.
            if (args.Length >= 3)
            {
                var data = new Data("File") { Name = Path.GetFileName(args[2]) };
                var upload = await facade.UploadFullDataAsync(Guid.NewGuid(), data, new DataVersion(data.Id, Guid.NewGuid()), false, args[2]);
                Console.WriteLine("Uploaded: " + (upload.Success ? "data " + data.Id : upload.ErrorMessage));

                // Without a fourth argument, as in "Example address token report.txt", the folder
                // is "datasharing-example-" plus the data's id under the temporary path;
                // CreateDirectory also accepts a folder that already exists.
                var folder = args.Length >= 4 ? args[3] : Path.Combine(Path.GetTempPath(), "datasharing-example-" + data.Id);
                Directory.CreateDirectory(folder);
                // The callback only prints the context it is given: packet number out of packet
                // count, file name, size, version number and data name.
                var download = await facade.DownloadDataPacketContentsAsync(Guid.NewGuid(), data.Id, folder, context =>
                    Console.WriteLine("Packet " + context.PacketNumber + "/" + context.PacketCount + ": " + context.DataPacket.OriginalFileName
                        + ", " + context.DataPacket.DataContentSize + " bytes, version " + context.DataVersion.DataVersionNumber + " of " + context.Data.Name));
                Console.WriteLine("Downloaded into " + folder + ": " + (download.Success ? download.TransferStatistics.TransferedBytes + " bytes" : download.ErrorMessage));
            }

            await facade.EndUserSessionAsync();
            Console.WriteLine("Session ended.");
        }
        return 0;
    }
}
