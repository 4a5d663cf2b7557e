/*
 * A result wrapping a version list that is created empty, with the given id passed on to the base
 * result.
 */
using System;

namespace Tekla.DataSharing.Facade
{
    public class DataVersionListResult : Result, IDataVersionListResult
    {
        internal DataVersionListResult(Guid id)
            : base(id)
        {
            DataVersionList = new DataVersionList();
        }

        public IDataVersionList DataVersionList { get; internal set; }  
    }
}
