/*
 * A result carrying a single user, which is null until assigned.
 */
namespace Tekla.DataSharing.Facade
{
    public class UserResult : Result, IUserResult
    {
        public UserResult()
        {

        }

        public IUser User { get; set; }
    }
}
