/*
 * Records who performed an operation and when, in UTC; only code in this assembly can create or
 * fill it.
 */
using System;

namespace Tekla.DataSharing.Facade
{
    public class OperationInfo : BaseObject, IOperationInfo
    {
        internal OperationInfo(Guid id)
            : base(id)
        {
        }

        public IUser User { get; internal set; }

        public DateTime TimeUtc { get; internal set; }
    }
}
