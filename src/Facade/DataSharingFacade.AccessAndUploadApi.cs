using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using System.Resources;
using Tekla.Technology.Messaging;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Use this class to access data sharing interface. The object returned implements the
    /// <see cref="T:Tekla.DataSharing.Facade.IDataSharing"/> interface.
    /// </summary>
    public sealed partial class DataSharingFacade : FeatureFacadeBase, IAuthentication, IAuthorization, IDataExplorer, IDataSharing, ITestApplication
    {
		/// <summary>
		/// Gets results of getting user access level for compute resource
		/// </summary>
        /// <param name="dataId">The id of the data.</param>
        /// <param name="userReference">The user reference.</param>
        /// <param name="cancellationToken">A cancellation token that can be used to cancel the operation.</param>
        /// <returns>The Task that contains result of current user access level for data.</returns>
        public async Task<IUserAccessResult> GetDataAccessLevelAsync(Guid dataId, IUserReference userReference, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The marker is written before the request is handed on, so it comes first among any
            // log entries the call produces. It is also written even when the call later throws or
            // is cancelled.
            this._logWriter.WriteDelimiter(this.UserId, this.SessionId, "GetDataAccessLevel");
            // ConfigureAwait(false) resumes without the caller's synchronization context. A UI or
            // ASP.NET caller that blocks on the returned task's Result therefore does not deadlock
            // waiting for a context it is holding. Every public call in this class follows the
            // same pattern.
            return await this.GetUserAccess("GetDataAccessLevel", dataId, userReference, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Lists the users of a data and their access levels.
        /// </summary>
        /// <param name="dataId">The id of the data.</param>
        /// <param name="skip">The number of entries to skip.</param>
        /// <param name="take">The number of entries to take.</param>
        /// <param name="cancellationToken">A cancellation token that can be used to cancel the operation.</param>
        /// <returns>The Task that contains the user access list of the data.</returns>
        public async Task<IUserAccessListResult> ListDataUsersAsync(Guid dataId, int skip, int take, CancellationToken cancellationToken = default(CancellationToken))
        {
            this._logWriter.WriteDelimiter(this.UserId, this.SessionId, "ListDataUsers");
            return await this.GetDataOwners("ListDataUsers", dataId, skip, take, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Grants a user an access level to a data.
        /// </summary>
        /// <param name="dataId">The id of the data.</param>
        /// <param name="userReference">The user reference.</param>
        /// <param name="accessLevel">The access level granted.</param>
        /// <param name="cancellationToken">A cancellation token that can be used to cancel the operation.</param>
        /// <returns>The Task that contains the user's access level after the change.</returns>
        public async Task<IUserAccessResult> GrantDataAccessAsync(Guid dataId, IUserReference userReference, AccessLevel accessLevel, CancellationToken cancellationToken = default(CancellationToken))
        {
            this._logWriter.WriteDelimiter(this.UserId, this.SessionId, "GrantDataAccess");
            return await this.GrantDataAccess("GrantDataAccess", dataId, userReference, accessLevel, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Denies a user access to a data.
        /// </summary>
        /// <param name="dataId">The id of the data.</param>
        /// <param name="userReference">The user reference.</param>
        /// <param name="cancellationToken">A cancellation token that can be used to cancel the operation.</param>
        /// <returns>The Task that contains the user's access level after the change.</returns>
        public async Task<IUserAccessResult> DenyDataAccessAsync(Guid dataId, IUserReference userReference, CancellationToken cancellationToken = default(CancellationToken))
        {
            this._logWriter.WriteDelimiter(this.UserId, this.SessionId, "DenyDataAccess");
            return await this.DenyDataAccess("DenyDataAccess", dataId, userReference, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Revokes a user's access to a data.
        /// </summary>
        /// <param name="dataId">The id of the data.</param>
        /// <param name="userReference">The user reference.</param>
        /// <param name="cancellationToken">A cancellation token that can be used to cancel the operation.</param>
        /// <returns>The Task that contains the user's access level after the change.</returns>
        public async Task<IUserAccessResult> RevokeDataAccessAsync(Guid dataId, IUserReference userReference, CancellationToken cancellationToken = default(CancellationToken))
        {
            this._logWriter.WriteDelimiter(this.UserId, this.SessionId, "RevokeDataAccess");
            return await this.RevokeDataAccess("RevokeDataAccess", dataId, userReference, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Updates a data element in the system. For data locking, both <paramref name="data"/> input parameter and <see cref="T:Tekla.DataSharing.Facade.IDataResult"/>
        /// have a <see cref="P:Tekla.DataSharing.Facade.IData.IsLockRequired"/> property that tells if lock is required or has
        /// lock been acquired.
        /// </summary>
        /// <param name="data">The data to be updated.</param>
        /// <param name="cancellationToken">A cancellation token that can be used to cancel the operation.</param>
        /// <returns>The Task that contains result of updating data.</returns>
        public async Task<IDataResult> UpdateDataAsync(IData data, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Lock state is not handled here. The IsLockRequired flag travels inside data and
            // comes back on the result, so this wrapper only adds the marker.
            this._logWriter.WriteDelimiter(this.UserId, this.SessionId, "UpdateData");
            // The same name string as the marker tags this update.
            return await this.ExecuteQueryAsync("UpdateData", data, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes a data element from the system.
        /// </summary>
        /// <param name="dataId">The ID of data version.</param>
        /// <param name="cancellationToken">A cancellation token that can be used to cancel the operation.</param>
        /// <returns>The Task that contains result of updating data.</returns>
        public async Task<IDataResult> DeleteDataAsync(Guid dataId, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The id is passed through unchecked, and Guid.Empty is handed on like any other
            // value.
            this._logWriter.WriteDelimiter(this.UserId, this.SessionId, "DeleteData");
            // The same name string as the marker tags this delete.
            return await this.ExecuteQueryAsync("DeleteData", dataId, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// This version was created because it made sense to be able to pass something back with an Upload call,
        /// but if not then you may be better always using the more direct Upload that doesn't take the userObject object.
        /// userObject is not sent with the Web Service call.
        /// </summary>
        /// <param name="uploadId">The ID of the upload item.</param>
        /// <param name="data">The data.</param>
        /// <param name="dataVersion">The version number and data description of version data.</param>
        /// <param name="useDataLocking">Indicating whether data locking is used.</param>
        /// <param name="inputPath">Input folder path of new version.</param>
        /// <param name="newContentBaselines">A dictionary for baselines.</param>
        /// <param name="progress">A Progress for progress info.</param>
        /// <param name="cancellationToken">A cancellation token that can be used to cancel the operation.</param>
        /// <param name="userObject">The object sent if available. Only object order number can be changed.</param>
        /// <returns>The Task that contains result of upload data.</returns>
        public async Task<IUploadResult> UploadFullDataAsync(Guid uploadId, IData data, IDataVersion dataVersion, bool useDataLocking, string inputPath, IDictionary<string, string> newContentBaselines = null, IProgress<TransferProgressInfo> progress = null, CancellationToken cancellationToken = default(CancellationToken), object userObject = null)
        {
            // Marker for a full upload of a new data element. All arguments, including userObject,
            // are handed on in the same order. A null progress or baselines dictionary is passed
            // as is.
            this._logWriter.WriteDelimiter(this.UserId, this.SessionId, "UploadFullData");
            // The argument order must match the overload's parameter order. Several Guid and
            // dictionary parameters share a type, so a swap would still compile.
            return await this.UploadFull("UploadFullData", uploadId, data, dataVersion, useDataLocking, inputPath, newContentBaselines, progress, cancellationToken, userObject).ConfigureAwait(false);
        }

        /// <summary>
        /// This version was created because it made sense to be able to pass something back with an Upload call,
        /// but if not then you may be better always using the more direct UploadVersion that doesn't take the userObject object.
        /// </summary>
        /// <param name="uploadId">The ID of the upload item.</param>
        /// <param name="dataVersion">The version number and data description of version data.</param>
        /// <param name="previousDataVersionId">Data version which is used in packet creation.</param>
        /// <param name="useDataLocking">Indicating whether data locking is used.</param>
        /// <param name="inputPath">Input folder path of new version.</param>
        /// <param name="newContentBaselines">A dictionary for baselines.</param>
        /// <param name="oldContentBaselines">A dictionary for baselines.</param>
        /// <param name="progress">A Progress for progress info.</param>
        /// <param name="cancellationToken">A cancellation token that can be used to cancel the operation.</param>
        /// <param name="userObject">The object sent if available. Only object order number can be changed.</param>
        /// <returns>The Task that contains result of upload data with change packet.</returns>
        public async Task<IUploadResult> UploadDataVersionWithFullPacketAsync(Guid uploadId, IDataVersion dataVersion, Guid previousDataVersionId, bool useDataLocking, string inputPath, IDictionary<string, string> newContentBaselines = null, IDictionary<string, string> oldContentBaselines = null, IProgress<TransferProgressInfo> progress = null, CancellationToken cancellationToken = default(CancellationToken), object userObject = null)
        {
            // Full-packet and change-packet uploads share one signature, so only this name string
            // tells them apart in the log.
            this._logWriter.WriteDelimiter(this.UserId, this.SessionId, "UploadDataVersionWithFullPacket");
            // previousDataVersionId and the two baseline dictionaries go on in the same positions
            // as in the change-packet call. newContentBaselines comes before oldContentBaselines,
            // and the compiler cannot catch a swap because both have the same type.
            return await this.UploadNew("UploadDataVersionWithFullPacket", uploadId, dataVersion, previousDataVersionId, useDataLocking, inputPath, newContentBaselines, oldContentBaselines, progress, cancellationToken, userObject).ConfigureAwait(false);
        }

        /// <summary>
        /// Uploads a packet of data to DB.
        /// This version was created because it made sense to be able to pass something back with an Upload call,
        /// but if not then you may be better always using the more direct UploadVersion that doesn't take the userObject object.
        /// </summary>
        /// <param name="uploadId">The ID of the upload item.</param>
        /// <param name="dataVersion">The version number and data description of version data.</param>
        /// <param name="previousDataVersionId">Data version which is used in packet creation.</param>
        /// <param name="useDataLocking">Indicating whether data locking is used.</param>
        /// <param name="inputPath">Input folder path of new version.</param>
        /// <param name="newContentBaselines">A dictionary for baselines.</param>
        /// <param name="oldContentBaselines">A dictionary for baselines.</param>
        /// <param name="progress">A Progress for progress info.</param>
        /// <param name="cancellationToken">A cancellation token that can be used to cancel the operation.</param>
        /// <param name="userObject">The object sent if available. Only object order number can be changed.</param>
        /// <returns>The Task that contains result of upload data with change packet.</returns>
        public async Task<IUploadResult> UploadDataVersionWithChangePacketAsync(Guid uploadId, IDataVersion dataVersion, Guid previousDataVersionId, bool useDataLocking, string inputPath, IDictionary<string, string> newContentBaselines = null, IDictionary<string, string> oldContentBaselines = null, IProgress<TransferProgressInfo> progress = null, CancellationToken cancellationToken = default(CancellationToken), object userObject = null)
        {
            // This marker must say ChangePacket, not FullPacket, or the two upload kinds become
            // indistinguishable in the log.
            this._logWriter.WriteDelimiter(this.UserId, this.SessionId, "UploadDataVersionWithChangePacket");
            // Same argument order as the full-packet call. Only the target overload and the name
            // string differ.
            return await this.UploadDataChanges("UploadDataVersionWithChangePacket", uploadId, dataVersion, previousDataVersionId, useDataLocking, inputPath, newContentBaselines, oldContentBaselines, progress, cancellationToken, userObject).ConfigureAwait(false);
        }
        
        /// <summary>
        /// This version was created because it made sense to be able to pass something back with an Upload call.
        /// </summary>
        /// <param name="uploadId">The ID of the upload item.</param>
        /// <param name="dataId">The ID of data.</param>
        /// <param name="dataVersionId">The ID of data version to upload.</param>
        /// <param name="useDataLocking">Indicating whether data locking is used.</param>
        /// <param name="inputPath">Input folder path of new version.</param>
        /// <param name="newContentBaselines">A dictionary for baselines.</param>
        /// <param name="progress">A Progress for progress info.</param>
        /// <param name="cancellationToken">A cancellation token that can be used to cancel the operation.</param>
        /// <param name="userObject">The object sent if available. Only object order number can be changed.</param>
        /// <returns>The Task that contains result of the data upload.</returns>
        public async Task<IUploadResult> UploadFullPacketToVersionAsync(Guid uploadId, Guid dataId, Guid dataVersionId, bool useDataLocking, string inputPath, IDictionary<string, string> newContentBaselines = null, IProgress<TransferProgressInfo> progress = null, CancellationToken cancellationToken = default(CancellationToken), object userObject = null)
        {
            // This upload targets an existing version, so it takes both dataId and dataVersionId
            // rather than an IDataVersion. Both Guids are passed through in that order.
            this._logWriter.WriteDelimiter(this.UserId, this.SessionId, "UploadFullPacketToVersion");
            // dataId precedes dataVersionId here. Both are Guids, so a swapped order would still
            // compile.
            return await this.UploadInvalidated("UploadFullPacketToVersion", uploadId, dataId, dataVersionId, useDataLocking, inputPath, newContentBaselines, progress, cancellationToken, userObject).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the users data access list.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token that can be used to cancel the operation.</param>
        /// <returns>The Task that contains result of users access list.</returns>
        public async Task<IUserAccessListResult> GetUsersDataAccessList(CancellationToken cancellationToken = default(CancellationToken))
        {
            // The call takes no user argument, so the marker's UserId and SessionId are the only
            // record of who asked.
            this._logWriter.WriteDelimiter(this.UserId, this.SessionId, "GetUsersDataAccessList");
            return await this.GetUsersDataAccessList("GetUsersDataAccessList", cancellationToken).ConfigureAwait(false);
        }


        /// <summary>
        /// Begins a session with the service. User is reverified.
        /// </summary>
        /// <param name="clientApplicationName">The name of the client application that is using this facade to access the service.</param>
        /// <param name="clientApplicationVersion">The version of the client application that is using this facade to access the service.</param>
        /// <param name="cacheServiceStatus">Object for which status of cache service is set.</param>
        /// <param name="localStorageStatus">Object for which status of local storage is set.</param>
        /// <returns>The Task that contains result of the session.</returns>
        public async Task<ISessionResult> BeginUserSessionAsync(string clientApplicationName, string clientApplicationVersion, IServiceStatus cacheServiceStatus, IServiceStatus localStorageStatus)
        {
            return await this.BeginUserSession(clientApplicationName, clientApplicationVersion, cacheServiceStatus, localStorageStatus).ConfigureAwait(false);
        }

        /// <summary>
        /// Call this to end the session.
        /// </summary>
        /// <returns>The Task that contains result of ending current user session.</returns>
        public async Task<IResult> EndUserSessionAsync()
        {
            return await this.EndUserSession().ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the version number of Data Sharing Service. This method checks also that the user is valid.
        /// Services user always throws a fault in this case.
        /// </summary>
        /// <param name="testMessage">The test message.</param>
        /// <param name="cancellationToken">A cancellation token that can be used to cancel the operation.</param>
        /// <returns>The Task that contains Data Sharing version.</returns>
        /// <exception cref="T:System.ServiceModel.FaultException">Thrown when the operation fails due to other reasons than a service error.</exception>
        /// <exception cref="T:System.ServiceModel.FaultException`1">Thrown when the service reports an error.</exception>
        /// <exception cref="T:System.TimeoutException">Thrown when the service call exceeds the timeout value.</exception>
        /// <exception cref="T:System.ServiceModel.CommunicationException">Thrown when there are communication problems.</exception>
        public async Task<ITestResult> SendTestMessageAsync(string testMessage, CancellationToken cancellationToken = default(CancellationToken))
        {
            // A marker is written before the test call. Any fault, timeout or communication
            // exception listed in the summary surfaces after this line, so the log still shows
            // that the call started.
            this._logWriter.WriteDelimiter(this.UserId, this.SessionId, "SendTestMessage");
            // Exceptions are not caught here. They propagate to the caller through the awaited
            // task.
            return await this.SendTest("SendTestMessage", testMessage, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Return result of status info.
        /// </summary>
        /// <param name="statusMessage">Custom message send by user.</param>
        /// <param name="cancellationToken">A cancellation token that can be used to cancel the operation.</param>
        /// <returns>The Task that contains result status info.</returns>
        public async Task<IResult> SendStatusInfoAsync(string statusMessage, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The status message is passed through unchanged, and a null or empty string is handed
            // on as is.
            this._logWriter.WriteDelimiter(this.UserId, this.SessionId, "SendStatusInfo");
            // The same name string as the marker tags the status call.
            return await this.UpdateStatusInfo("SendStatusInfo", statusMessage, cancellationToken).ConfigureAwait(false);
        }
    }
}
