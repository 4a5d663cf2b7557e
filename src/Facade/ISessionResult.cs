namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Interface for tasks returning session information.
    /// </summary>
    /// <seealso cref="Tekla.DataSharing.Facade.IResult" />
    public interface ISessionResult : IResult
    {
        /// <summary>
        /// Gets the user of the session.
        /// </summary>
        IUser User { get; }
    }
}
