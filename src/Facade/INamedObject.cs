namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Interface that all named objects must implement.
    /// </summary>
    /// <seealso cref="Tekla.DataSharing.Facade.IHistoryObject" />
    public interface INamedObject : IHistoryObject
    {
        /// <summary>
        /// Gets or sets the name of a named object.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets update operation information containing timestamp information about the latest update of this object.
        /// </summary>
        IOperationInfo UpdateInfo { get; }

        /// <summary>
        /// Value of a concurrency check field. An optimistic concurrency check mechanism which
        /// prevents last-one-wins situations in multi-user editing.
        /// </summary>
        /// <value>The version timestamp value.</value>
        byte[] VersionTimestamp { get; set; }
    }
}
