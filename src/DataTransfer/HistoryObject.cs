namespace Tekla.DataSharing.DataTransfer
{
    using System;

    /// <summary>
    /// Db object with history information
    /// </summary>
    public abstract class HistoryObject : DatabaseObject, IHistoryObject
    {
        /// <summary>
        /// Constructs a HistoryObject
        /// </summary>
        protected HistoryObject()
        {
            // Description starts as an empty string, not null, so readers of a newly created
            // object never get a null description.
            this.Description = string.Empty;
        }

        /// <summary>
        /// Constructs a HistoryObject
        /// </summary>
        /// <param name="id">ID</param>
        protected HistoryObject(Guid id) : base(id)
        {
            // Both constructors set the same empty default, so the chosen overload does not change
            // the starting state.
            this.Description = string.Empty;
        }

        /// <summary>
        /// Object description
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Object creation info
        /// </summary>
        public OperationInfo CreateInfo { get; set; }
    }
}
