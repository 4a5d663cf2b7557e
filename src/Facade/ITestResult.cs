namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Interface for a test result.
    /// </summary>
    /// <seealso cref="Tekla.DataSharing.Facade.IResult" />
    public interface ITestResult : IResult
    {
        /// <summary>
        /// Gets the response message.
        /// </summary>
        string ResponseMessage { get; }
    }
}
