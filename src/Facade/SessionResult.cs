/*
 * The result of a session call, carrying a user that stays null until set internally.
 */
namespace Tekla.DataSharing.Facade
{
    public class SessionResult : Result, ISessionResult
    {
        public IUser User { get; internal set; }
    }
}
