/*
 * Request with no fields beyond Query, so it sends only a command and the base client details.
 */
using System;

namespace Tekla.DataSharing.DataTransfer
{
    public class UserSessionQuery : Query, IUserSessionQuery
    {
        public UserSessionQuery()
        {
        }

        public UserSessionQuery(string command, Guid id) : base(command, id)
        {
        }
    }
}
