/*
 * Reply that adds no members, so only the QueryResult fields are sent.
 */
namespace Tekla.DataSharing.DataTransfer
{
    public class UserSessionQueryResult : QueryResult, IUserSessionQueryResult
    {
        public UserSessionQueryResult()
        {
        }
    }
}
