// Uses the facade against a running data sharing service.
// Arguments: the service address and the access token.
using System;
using System.Threading.Tasks;
using Tekla.DataSharing.Facade;

public static class Program
{
    public static async Task<int> Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: Example <service address> <access token>");
            return 2;
        }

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

            await facade.EndUserSessionAsync();
            Console.WriteLine("Session ended.");
        }
        return 0;
    }
}
