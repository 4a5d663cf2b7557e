namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Interface for tasks returning a list of user access level information.
    /// </summary>
    /// <seealso cref="Tekla.DataSharing.Facade.IResult" />
    public interface IUserAccessListResult : IResult
    {
        /// <summary>
        /// Gets the user access level list.
        /// </summary>
        IUserAccessLevelList UserAccessLevelList { get; }
    }
}
