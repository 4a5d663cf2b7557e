/*
 * An abstract base that adds a description, which both constructors start as string.Empty, and
 * creation info, which stays null until set within the assembly.
 */
using System;

namespace Tekla.DataSharing.Facade
{
    public abstract class HistoryObject : BaseObject, IHistoryObject
    {
        protected HistoryObject()
        {
            Description = string.Empty;
        }

        protected HistoryObject(Guid id) : base(id)
        {
            Description = string.Empty;
        }

        public string Description { get; set; }

        public IOperationInfo CreateInfo { get; internal set; }
    }
}
