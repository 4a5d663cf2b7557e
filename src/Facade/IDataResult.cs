namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Interface for tasks returning a managed Data.
    /// </summary>
    public interface IDataResult : IResult
    {
        /// <summary>
        /// Gets the Data.
        /// </summary>
        IData Data { get; }
    }
}
