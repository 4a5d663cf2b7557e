namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Interface that all objects that have some information about creator and creation time must implement.
    /// </summary>
    /// <seealso cref="Tekla.DataSharing.Facade.IBaseObject" />
    public interface IHistoryObject : IBaseObject
    {
        /// <summary>
        /// Description of the object. Can be used to write short description about the object.
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Gets creation operation information containing timestamp information about creation of this object.
        /// </summary>        
        IOperationInfo CreateInfo { get; }
    }
}
