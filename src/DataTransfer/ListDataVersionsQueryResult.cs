/*
 * Paged result holding DataVersion entries and a Users dictionary keyed by Guid. The constructor
 * starts both empty, and SetProperties checks both for null before assigning, so a failed call
 * changes nothing.
 */
using System;
using System.Collections.Generic;

namespace Tekla.DataSharing.DataTransfer
{
    public class ListDataVersionsQueryResult : ListQueryResult, IListDataVersionsQueryResult
    {
        public ListDataVersionsQueryResult()
        {
            DataVersionList = new List<DataVersion>();
            Users = new Dictionary<Guid, User>();
        }

        public void SetProperties(List<DataVersion> dataVersionList, Dictionary<Guid, User> users)
        {
            if(dataVersionList == null) { throw new ArgumentNullException("dataVersionList"); }
            if(users == null) { throw new ArgumentNullException("users"); }

            DataVersionList = dataVersionList;
            Users = users;
        }

        public List<DataVersion> DataVersionList { get; set; }
        public Dictionary<Guid, User> Users { get; set; }
    }
}
