/*
 * Holds a list of data versions plus a Guid-keyed user lookup. Neither collection is null after
 * construction: they are either created empty or taken from arguments checked for null.
 */
using System;
using System.Collections.Generic;

namespace Tekla.DataSharing.DataTransfer
{
    public class DataVersionListResult : BaseObject, IDataVersionListResult
    {
        /// <summary>
        /// Starts with empty collections so callers can add to them without null checks.
        /// </summary>
        public DataVersionListResult()
        {
            DataVersionList = new List<DataVersion>();
            Users = new Dictionary<Guid, User>();
        }

        public DataVersionListResult(List<DataVersion> dataVersionList, Dictionary<Guid, User> users)
        {
            if (dataVersionList == null)
            {
                throw new ArgumentNullException("dataVersionList");
            }

            if (users == null)
            {
                throw new ArgumentNullException("users");
            }

            DataVersionList = dataVersionList;
            Users = users;
        }

        public List<DataVersion> DataVersionList { get; set; }

        public Dictionary<Guid, User> Users { get; set; }

    }
}
