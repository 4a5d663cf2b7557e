/*
 * Reply carrying a User and client timeout seconds keyed by command name; the constructor creates
 * neither.
 */
using System.Collections.Generic;

namespace Tekla.DataSharing.DataTransfer
{
    public class UserSessionStartQueryResult : QueryResult, IUserSessionStartQueryResult
    {
        public UserSessionStartQueryResult()
        {
        }

        public User User { get; set; }
        public Dictionary<string, int> ClientTimeoutSecondsByCommand { get; set; }
    }
}
