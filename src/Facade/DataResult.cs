/*
 * A result holding one data item, which stays null until set inside the assembly.
 */
using System;

namespace Tekla.DataSharing.Facade
{
    public class DataResult : Result, IDataResult
    {
        internal DataResult(Guid id)
            : base(id)
        {
        }

        public IData Data { get; internal set; }
    }
}
