namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Interface for managed methods returning a <see cref="IDataVersion"/>.
    /// </summary>
    /// <seealso cref="Tekla.DataSharing.Facade.IResult" />
    public interface IDataVersionResult : IResult
    {
        /// <summary>
        /// Gets the data version.
        /// </summary>
        IDataVersion DataVersion { get; }
    }
}
