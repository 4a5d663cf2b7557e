/*
 * Asynchronous access control for one data item given by Guid. Each call takes a cancellation
 * token that defaults to none, and every call except the listing call names the user by reference.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Tekla.DataSharing.Facade
{
    public interface IAuthorization
    {
        /// <summary>
        /// Only granting takes an access level; deny and revoke take just the data and the user.
        /// </summary>
        Task<IUserAccessResult> GrantDataAccessAsync(Guid dataId, IUserReference userReference, AccessLevel accessLevel, CancellationToken cancellationToken = default(CancellationToken));

        Task<IUserAccessResult> DenyDataAccessAsync(Guid dataId, IUserReference userReference, CancellationToken cancellationToken = default(CancellationToken));

        Task<IUserAccessResult> RevokeDataAccessAsync(Guid dataId, IUserReference userReference, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Lists the data's users one page at a time, using skip and take counts.
        /// </summary>
        Task<IUserAccessListResult> ListDataUsersAsync(Guid dataId, int skip, int take, CancellationToken cancellationToken = default(CancellationToken));

        Task<IUserAccessResult> GetDataAccessLevelAsync(Guid dataId, IUserReference userReference, CancellationToken cancellationToken = default(CancellationToken));
    }
}
