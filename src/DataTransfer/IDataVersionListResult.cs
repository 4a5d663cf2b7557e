/*
 * A list of data versions returned together with a dictionary of users keyed by Guid.
 */
using System;
using System.Collections.Generic;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IDataVersionListResult : IBaseObject
    {
        List<DataVersion> DataVersionList { get; set; }

        Dictionary<Guid, User> Users { get; set; }
    }
}
