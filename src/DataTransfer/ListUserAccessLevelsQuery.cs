/*
 * Paged request for the access levels on one object, named by an ObjectType and a non-empty object
 * id; UserReference is set only through its property.
 */
using System;

namespace Tekla.DataSharing.DataTransfer
{
    public class ListUserAccessLevelsQuery : ListQuery, IListUserAccessLevelsQuery
    {
        public ListUserAccessLevelsQuery()
        {
        }

        /// <summary>
        /// ListQuery checks skip and take, and Query checks command and id, before the checks here
        /// run.
        /// </summary>
        public ListUserAccessLevelsQuery(string command, ObjectType objectType, Guid objectId, int skip, int take, Guid id) : base(command, skip, take, id)
        {
            if (objectType == null) { throw new ArgumentNullException("objectType"); }
            if (objectId == Guid.Empty) { throw new ArgumentNullException("objectId"); }

            ObjectType = objectType;
            ObjectId = objectId;
        }

        public UserReference UserReference { get; set; }
        public ObjectType ObjectType { get; set; }
        public Guid ObjectId { get; set; }
    }
}
