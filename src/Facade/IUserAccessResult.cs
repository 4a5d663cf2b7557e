namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Interface for tasks returning a single user access level information.
    /// </summary>
    /// <seealso cref="Tekla.DataSharing.Facade.IResult" />
	public interface IUserAccessResult : IResult
	{
		/// <summary>
		/// Gets the user access level.
		/// </summary>
		IUserAccessLevel UserAccessLevel { get; }
	}
}
