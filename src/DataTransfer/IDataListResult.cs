/*
 * Holds a list of data items with a dictionary of users keyed by Guid.
 */
using System;
using System.Collections.Generic;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IDataListResult : IBaseObject
    {
        List<Data> DataList { get; set; }

        Dictionary<Guid, User> Users { get; set; }
    }
}
