/*
 * Request to set a user's access level on one data item, naming the item by a non-empty DataId and
 * the user by a non-null UserReference.
 */
using System;

namespace Tekla.DataSharing.DataTransfer
{
    public class ModifyDataUserAuthorizationQuery : Query, IModifyDataUserAuthorizationQuery
    {
        public ModifyDataUserAuthorizationQuery()
        { 
        }
        
        public ModifyDataUserAuthorizationQuery(string command, Guid dataId, UserReference userReference, AccessLevel accessLevel, Guid id) : base(command, id)
        {
            if(dataId == Guid.Empty) { throw new ArgumentNullException("dataId"); }
            if(userReference == null) { throw new ArgumentNullException("userReference"); }

            DataId = dataId;
            UserReference = userReference;
            // accessLevel is not validated, so whatever value is passed is sent as is.
            AccessLevel = accessLevel;
        }

        public Guid DataId { get; set; }
        public UserReference UserReference { get; set; }
        public AccessLevel AccessLevel { get; set; }
    }
}
