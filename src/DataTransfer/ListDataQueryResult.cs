/*
 * Paged result holding a list of Data and a Users dictionary keyed by Guid. Both start empty, and
 * SetProperties replaces them together after checking that neither is null.
 */
using System;
using System.Collections.Generic;

namespace Tekla.DataSharing.DataTransfer
{
    public class ListDataQueryResult : ListQueryResult, IListDataQueryResult
    {
        public ListDataQueryResult()
        {
            DataList = new List<Data>();
            Users = new Dictionary<Guid, User>();
        }

        public void SetProperties(List<Data> dataList, Dictionary<Guid, User> users)
        {
            if(dataList == null) { throw new ArgumentNullException("dataList"); }
            if(users == null) { throw new ArgumentNullException("users"); }

            DataList = dataList;
            Users = users;
        }

        public List<Data> DataList { get; set; }
        public Dictionary<Guid, User> Users { get; set; }
    }
}
