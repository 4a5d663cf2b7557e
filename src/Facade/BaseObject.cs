/*
 * Gives every derived object a Guid Id. The parameterless constructor generates a fresh one; the
 * other rejects Guid.Empty with ArgumentNullException.
 */
using System;

namespace Tekla.DataSharing.Facade
{
    using System;

    public abstract class BaseObject : IBaseObject
    {
        protected BaseObject()
        {
            Id = Guid.NewGuid();
        }

        protected BaseObject(Guid id)
        {
            if (id == Guid.Empty)
            {
                throw new ArgumentNullException("id");
            }

            Id = id;
        }

        public Guid Id { get; set; }
    }
}
