/*
 * Paged result listing UserAccessLevel entries for one object, together with a Users dictionary
 * keyed by Guid. The constructor creates only the access level list; Users, ObjectType and
 * ObjectId keep their defaults until SetProperties runs.
 */
using System;
using System.Collections.Generic;

namespace Tekla.DataSharing.DataTransfer
{
    public class ListUserAccessLevelsQueryResult : ListQueryResult, IListUserAccessLevelsQueryResult
    {
        public ListUserAccessLevelsQueryResult()
        {
            UserAccessLevelList = new List<UserAccessLevel>();
        }

        public void SetProperties(ObjectType objectType, Guid objectId, List<UserAccessLevel> userAccessLevelList, Dictionary<Guid, User> users)
        {
            // An empty objectId, or a null list or dictionary, throws before any assignment;
            // objectType is stored as given.
            if(objectId == Guid.Empty) { throw new ArgumentNullException("objectId"); }
            if(userAccessLevelList == null) { throw new ArgumentNullException("userAccessLevelList"); }
            if(users == null) { throw new ArgumentNullException("users"); }

            ObjectType = objectType;
            ObjectId = objectId;
            UserAccessLevelList = userAccessLevelList;
            Users = users;
        }

        public ObjectType ObjectType { get; set; }
        public Guid ObjectId { get; set; }
        public List<UserAccessLevel> UserAccessLevelList { get; set; }
        public Dictionary<Guid, User> Users { get; set; }
    }
}
