namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Interface for tasks returning a <see cref="IUser"/> object.
    /// </summary>
    public interface IUserResult : IResult
    {
        /// <summary>
        /// Gets or sets the user.
        /// </summary>
		IUser User { get; set; }
    }
}
