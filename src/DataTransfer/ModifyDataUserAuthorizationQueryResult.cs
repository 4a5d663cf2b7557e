/*
 * Result carrying a data item, one UserAccessLevel and a Users dictionary keyed by Guid. The
 * constructor creates none of them, so all three stay unset until SetProperties, which rejects a
 * null for any of them before assigning.
 */
using System;
using System.Collections.Generic;

namespace Tekla.DataSharing.DataTransfer
{
    public class ModifyDataUserAuthorizationQueryResult : QueryResult, IModifyDataUserAuthorizationQueryResult
    {
        public ModifyDataUserAuthorizationQueryResult()
        {
        }

        public void SetProperties(Data data, UserAccessLevel userAccessLevel, Dictionary<Guid, User> users)
        {
            if(data == null) { throw new ArgumentNullException("data"); }
            if(userAccessLevel == null) { throw new ArgumentNullException("userAccessLevel"); }
            if(users == null) { throw new ArgumentNullException("users"); }

            Data = data;
            UserAccessLevel = userAccessLevel;
            Users = users;
        }

        public Data Data { get; set; }
        public UserAccessLevel UserAccessLevel { get; set; }
        public Dictionary<Guid, User> Users { get; set; }
    }
}
