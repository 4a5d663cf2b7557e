/*
 * Begins and ends a user session asynchronously. Beginning takes the client name and version and
 * the cache and local storage status, and the current user can be read or reset.
 */
using System.Threading.Tasks;

namespace Tekla.DataSharing.Facade
{
    public interface IAuthentication
    {
        IUser CurrentUser { get; }
        void ResetCurrentUser();
        string SessionId { get; }
        Task<ISessionResult> BeginUserSessionAsync(string clientApplicationName, string clientApplicationVersion, IServiceStatus cacheServiceStatus, IServiceStatus localStorageStatus);
        Task<IResult> EndUserSessionAsync();
    }
}
