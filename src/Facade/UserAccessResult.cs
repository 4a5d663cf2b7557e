/*
 * A result holding one user access level. The parameterless constructor leaves it null; the other
 * requires it and passes the id to the base result.
 */
using System;

namespace Tekla.DataSharing.Facade
{
    public class UserAccessResult : Result, IUserAccessResult
    {
        internal UserAccessResult()
        {
        }

        internal UserAccessResult(IUserAccessLevel userAccessLevel, Guid id)
            : base(id)
        {
            if (userAccessLevel == null)
            {
                throw new ArgumentNullException("userAccessLevel");
            }
            UserAccessLevel = userAccessLevel;
        }

        public IUserAccessLevel UserAccessLevel { get; internal set; }
    }
}
