namespace Tekla.DataSharing.Facade
{
    /// <summary>
	/// Data access level for a certain user. Defines what operations user is allowed to perform
    /// to the data.
    /// Note! The possibility to set the access level will be implemented in future versions.
    /// Currently the owner of the data is the only user with access to the data.
	/// </summary>
    /// <seealso cref="Tekla.DataSharing.Facade.IBaseObject" />
    public interface IUserAccessLevel : IBaseObject
    {
        /// <summary>
        /// Gets the user.
        /// </summary>
        IUser User { get; }

        /// <summary>
        /// Gets the shared operations information.
        /// </summary>
        AccessLevel AccessLevel { get; }

        /// <summary>
        /// Gets the authorization information.
        /// </summary>
        IOperationInfo AuthorizationInfo { get; }

        /// <summary>
        /// Gets the download user information.
        /// </summary>
        IDownloadInfo DownloadInfo { get; }

        /// <summary>
        /// Gets the user upload information.
        /// </summary>
        IUploadInfo UploadInfo { get; }
    }
}
