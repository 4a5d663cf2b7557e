// Stand-in for the data sharing service: the access entries of each data item. The uploader is
// the owner; only an owner changes access.
namespace DataSharingService
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Tekla.DataSharing.DataTransfer;

    public sealed partial class Service
    {
        private void AddAccessHandlers()
        {
            _handlers["ListDataUsers"] = ListDataUsers;
            _handlers["GetDataAccessLevel"] = GetDataAccessLevel;
            _handlers["GetUsersDataAccessList"] = GetUsersDataAccessList;
            _handlers["GrantDataAccess"] = ModifyDataAccess;
            _handlers["DenyDataAccess"] = ModifyDataAccess;
            _handlers["RevokeDataAccess"] = ModifyDataAccess;
        }

        /// <summary>
        /// The user a reference names: by id among the known users, else by email (created on
        /// first use). Null when neither finds one.
        /// </summary>
        private User FindUser(UserReference userReference)
        {
            if (userReference.UserId != Guid.Empty)
            {
                return _usersByEmail.Values.FirstOrDefault(user => user.Id == userReference.UserId);
            }
            return string.IsNullOrWhiteSpace(userReference.Email) ? null : GetOrCreateUser(userReference.Email);
        }

        private ListUserAccessLevelsQueryResult AccessList(Guid objectId, IEnumerable<UserAccessLevel> entries)
        {
            var result = new ListUserAccessLevelsQueryResult();
            result.SetProperties(new ObjectType { EnumValue = 1 }, objectId, entries.ToList(), Users());
            return result;
        }

        private QueryResult ListDataUsers(User user, Query query)
        {
            var list = (ListUserAccessLevelsQuery)query;
            var error = CheckAccess(user, list.ObjectId, Viewer);
            return error != 0
                ? Fail(new ListUserAccessLevelsQueryResult(), error, "Users of data " + list.ObjectId + " cannot be listed.")
                : AccessList(list.ObjectId, _access[list.ObjectId].Values.Skip(list.Skip).Take(list.Take));
        }

        private QueryResult GetDataAccessLevel(User user, Query query)
        {
            var get = (ListUserAccessLevelsQuery)query;
            var error = CheckAccess(user, get.ObjectId, Viewer);
            var target = error != 0 ? null : FindUser(get.UserReference);
            if (error != 0 || target == null)
            {
                return Fail(new ListUserAccessLevelsQueryResult(), error != 0 ? error : 2, "Access level on data " + get.ObjectId + " cannot be read.");
            }
            return AccessList(get.ObjectId, _access[get.ObjectId].Values.Where(entry => entry.User.Id == target.Id));
        }

        /// <summary>
        /// The signed-in user's own entry on each data item the user can reach.
        /// </summary>
        private QueryResult GetUsersDataAccessList(User user, Query query)
        {
            var reachable = _data.Values.Where(data => !data.IsDeleted && LevelOf(user, data.Id) >= Viewer);
            return AccessList(user.Id, reachable.Select(data => _access[data.Id][user.Id]));
        }

        /// <summary>
        /// Grant sets the level for the user, Deny sets AccessDenied, Revoke removes the entry;
        /// the answer is the entry as it now stands.
        /// </summary>
        private QueryResult ModifyDataAccess(User user, Query query)
        {
            var modify = (ModifyDataUserAuthorizationQuery)query;
            var result = new ModifyDataUserAuthorizationQueryResult();
            var error = CheckAccess(user, modify.DataId, Owner);
            var target = error != 0 ? null : FindUser(modify.UserReference);
            if (error != 0 || target == null)
            {
                return Fail(result, error != 0 ? error : 2, "Access to data " + modify.DataId + " cannot be changed.");
            }
            var entry = new UserAccessLevel(target, modify.AccessLevel, Now(user), null, null, Guid.NewGuid());
            if (modify.AccessLevel.EnumValue == 0)
            {
                _access[modify.DataId].Remove(target.Id);
            }
            else
            {
                _access[modify.DataId][target.Id] = entry;
            }
            result.SetProperties(DataFor(user, _data[modify.DataId]), entry, Users());
            return result;
        }
    }
}
