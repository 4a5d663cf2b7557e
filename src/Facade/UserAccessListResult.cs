/*
 * A result wrapping a user access level list that is created empty, so callers can add entries
 * without a null check.
 */
namespace Tekla.DataSharing.Facade
{
    public class UserAccessListResult : Result, IUserAccessListResult
    {
        internal UserAccessListResult()
        {
            UserAccessLevelList = new UserAccessLevelList();
        }

        public IUserAccessLevelList UserAccessLevelList { get; internal set; }
    }
}
