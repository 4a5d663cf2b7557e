using System.Collections.Generic;
using Tekla.DataSharing.DataTransfer;

namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Represents a list of user access level objects.
    /// </summary>
    /// <seealso cref="System.Collections.Generic.ICollection{DataSharing.Facade.IUserAccessLevel}" />
    public interface IUserAccessLevelList : ICollection<IUserAccessLevel>
    {
        /// <summary>
        /// Appends the query result to this list.
        /// </summary>
        /// <param name="queryResult">The query result.</param>
        void Append(IListUserAccessLevelsQueryResult queryResult);
    }
}
