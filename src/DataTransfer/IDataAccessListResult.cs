/*
 * Returns the access entries seen by one user, with a dictionary of users keyed by Guid.
 */
using System;
using System.Collections.Generic;

namespace Tekla.DataSharing.DataTransfer
{
    public interface IDataAccessListResult : IBaseObject
    {
        User User { get; set; }

        List<DataAccessLevel> DataAccessList { get; set; }

        Dictionary<Guid, User> Users { get; set; }
    }
}
