/*
 * Gives each derived transfer object a Guid Id, either newly generated by the parameterless
 * constructor or supplied by the caller, in which case it must be non-empty.
 */
using System;

namespace Tekla.DataSharing.DataTransfer
{
    public abstract class BaseObject : IBaseObject
    {
        protected BaseObject()
        {
            Id = Guid.NewGuid();
        }
        protected BaseObject(Guid id)
        {
            if(id == Guid.Empty) { throw new ArgumentNullException("id"); }

            Id = id;
        }
        public Guid Id { get; set; }
    }
}
