namespace Tekla.DataSharing.DataTransfer
{
    using System;

    /// <summary>
    /// Db object with name and history information
    /// </summary>
    public abstract class NamedObject : HistoryObject, INamedObject
    {
        /// <summary>
        /// Constructs a NamedObject
        /// </summary>
        protected NamedObject()
        {
            // Name starts empty rather than null in both constructors. UpdateInfo and
            // VersionTimestamp are not given defaults and stay null.
            this.Name = string.Empty;
        }

        /// <summary>
        /// Constructs a NamedObject
        /// </summary>
        /// <param name="id">ID</param>
        protected NamedObject(Guid id) : base(id)
        {
            this.Name = string.Empty;
        }

        /// <summary>
        /// Object name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Object update info
        /// </summary>
        public OperationInfo UpdateInfo { get; set; }
        /// <summary>
        /// Version timestamp
        /// </summary>
        public byte[] VersionTimestamp { get; set; }
    }
}
