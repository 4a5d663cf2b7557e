/*
 * An abstract base that adds a name, started as string.Empty, update info, and a raw version
 * timestamp byte array that stays null unless assigned.
 */
using System;

namespace Tekla.DataSharing.Facade
{
    public abstract class NamedObject : HistoryObject, INamedObject 
    {
        protected NamedObject()
        {
            Name = string.Empty;
        }

        protected NamedObject(Guid id) : base(id)
        {
            Name = string.Empty;
        }

        public string Name { get; set; }

        public IOperationInfo UpdateInfo { get; internal set; }

        public byte[] VersionTimestamp { get; set; }
    }
}
