// Stand-in for the data sharing service: a plain program that answers the facade's messages from
// state kept in memory. Arguments: the loopback address to listen on and the storage folder.
namespace DataSharingService
{
    using System;
    using System.Threading;

    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: DataSharingService <address, e.g. http://127.0.0.1:5080/> <storage folder>");
                return 2;
            }

            using (var service = new Service(args[0], args[1]))
            {
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                service.Start();
                Console.WriteLine("Data sharing stand-in service listening on " + service.Address);
                stop.WaitOne();
            }
            return 0;
        }
    }
}
