namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Interface for tasks returning a list of data version objects.
    /// </summary>
    /// <seealso cref="Tekla.DataSharing.Facade.IResult" />
    public interface IDataVersionListResult : IResult
    {
        /// <summary>
        /// Gets the data version list.
        /// </summary>
        IDataVersionList DataVersionList { get; }
    }
}
