/*
 * Abstract base that adds a RecordNumber, zero until assigned, to the Guid identity from
 * BaseObject.
 */
using System;

namespace Tekla.DataSharing.DataTransfer
{
    public abstract class DatabaseObject : BaseObject, IDatabaseObject
    {
        protected DatabaseObject()
        {
        }

        protected DatabaseObject(Guid id) : base(id)
        {   
        }

        public long RecordNumber { get; set; }
    }
}
