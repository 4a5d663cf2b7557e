/*
 * A result holding a single data version, which stays null until set within the assembly.
 */
using System;

namespace Tekla.DataSharing.Facade
{
    public class DataVersionResult : Result, IDataVersionResult
    {
        internal DataVersionResult(Guid id)
            : base(id)
        {
        }

        public IDataVersion DataVersion { get; internal set; }
    }
}
