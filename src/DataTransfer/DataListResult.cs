/*
 * Holds a list of Data items plus a Guid-keyed user lookup. The default constructor creates both
 * collections empty. The other constructor throws ArgumentNullException for a null argument and
 * keeps the passed instances.
 */
using System;
using System.Collections.Generic;

namespace Tekla.DataSharing.DataTransfer
{
    public class DataListResult : BaseObject, IDataListResult
    {
        public DataListResult()
        {
            DataList = new List<Data>();
            Users = new Dictionary<Guid, User>();
        }

        public DataListResult(List<Data> dataList, Dictionary<Guid, User> users)
        {
            if (dataList == null)
            {
                throw new ArgumentNullException("dataList");
            }

            if (users == null)
            {
                throw new ArgumentNullException("users");
            }

            DataList = dataList;
            Users = users;
        }

        public List<Data> DataList { get; set; }
        public Dictionary<Guid, User> Users { get; set; }
    }
}
