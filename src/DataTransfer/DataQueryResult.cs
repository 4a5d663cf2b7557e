/*
 * Result for one data item, carrying the Data and a Users dictionary keyed by Guid, which starts
 * empty.
 */
using System;
using System.Collections.Generic;

namespace Tekla.DataSharing.DataTransfer
{
    public class DataQueryResult : QueryResult, IDataQueryResult
    {
        public DataQueryResult()
        {
            Users = new Dictionary<Guid, User>();
        }

        public void SetProperties(Data data, Dictionary<Guid, User> users)
        {
            // Both arguments are checked before anything is assigned, so a null argument leaves
            // Data and Users as they were.
            if(data == null) { throw new ArgumentNullException("data"); }
            if(users == null) { throw new ArgumentNullException("users"); }

            Data = data;
            Users = users;
        }
        
        public Data Data { get; set; }
        public Dictionary<Guid, User> Users { get; set; }
    }
}
