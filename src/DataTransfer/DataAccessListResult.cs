/*
 * Wraps a list of data access levels together with a user and a lookup of users keyed by Guid. The
 * parameterless constructor starts with empty collections. The full constructor rejects null for
 * the user and for both collections, and keeps the caller's list and dictionary instances, so the
 * caller's later changes show through.
 */
using System;
using System.Collections.Generic;

namespace Tekla.DataSharing.DataTransfer
{
    public class DataAccessListResult : BaseObject, IDataAccessListResult
    {
        /// <summary>
        /// User stays null here; only the two collections are made non-null.
        /// </summary>
        public DataAccessListResult()
        {
            DataAccessList = new List<DataAccessLevel>();
            Users = new Dictionary<Guid, User>();
        }

        public DataAccessListResult(int messageNumber,
            bool isLastMessage,
            User user,
            List<DataAccessLevel> dataAccessList,
            Dictionary<Guid, User> users)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            if (dataAccessList == null)
            {
                throw new ArgumentNullException("dataAccessList");
            }

            if (users == null)
            {
                throw new ArgumentNullException("users");
            }

            User = user;
            DataAccessList = dataAccessList;
            Users = users;
        }

        public User User { get; set; }
        
        public List<DataAccessLevel> DataAccessList { get; set; }

        public Dictionary<Guid, User> Users { get; set; }
    }
}
